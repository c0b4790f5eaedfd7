// Stand-in for com.dormetro.Dormetro_MISC, the maker's shared helper library, of which the program calls
// only DORMETRO_MISC.is_presenter_installed (the presenter button, MainWindow.xaml.AnnotatorExtensions.cs,
// toolClick). It finds the companion presenter program the way installed programs are found: in the
// uninstall entries Windows keeps for every installed program.
using System;
using System.IO;
using Microsoft.Win32;

namespace com.dormetro.Dormetro_MISC
{
    public static class DORMETRO_MISC
    {
        private const string UNINSTALL_KEY = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";

        /// <summary>
        /// Looks for an installed DORMETRO presenter program.
        /// </summary>
        /// <param name="presenterExePath">the program's exe, or "" when none is installed</param>
        public static bool is_presenter_installed(out string presenterExePath)
        {
            presenterExePath = "";
            RegistryKey[] roots = new RegistryKey[]
            {
                RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64),
                RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32),
                RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Default)
            };
            foreach (RegistryKey root in roots)
            {
                using (root)
                using (RegistryKey uninstall = root.OpenSubKey(UNINSTALL_KEY))
                {
                    if (uninstall == null)
                    {
                        continue;
                    }
                    foreach (string name in uninstall.GetSubKeyNames())
                    {
                        using (RegistryKey program = uninstall.OpenSubKey(name))
                        {
                            string exePath = presenter_exe(program);
                            if (exePath != "")
                            {
                                presenterExePath = exePath;
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// The exe of an uninstall entry if the entry is DORMETRO's presenter, else "".
        /// The exe is the entry's icon file, or else the presenter exe in its install folder.
        /// </summary>
        private static string presenter_exe(RegistryKey program)
        {
            if (program == null)
            {
                return "";
            }
            string displayName = program.GetValue("DisplayName") as string ?? "";
            string publisher = program.GetValue("Publisher") as string ?? "";
            if (displayName.IndexOf("Presenter", StringComparison.OrdinalIgnoreCase) < 0 ||
                (publisher + " " + displayName).IndexOf("DORMETRO", StringComparison.OrdinalIgnoreCase) < 0)
            {
                return "";
            }

            // DisplayIcon is "path" or "path,iconIndex", the path maybe in quotes
            string icon = (program.GetValue("DisplayIcon") as string ?? "").Trim();
            int comma = icon.LastIndexOf(',');
            if (comma > 0 && int.TryParse(icon.Substring(comma + 1), out _))
            {
                icon = icon.Substring(0, comma);
            }
            icon = icon.Trim().Trim('"');
            if (icon.EndsWith(".exe", StringComparison.OrdinalIgnoreCase) && File.Exists(icon))
            {
                return icon;
            }

            string installLocation = (program.GetValue("InstallLocation") as string ?? "").Trim().Trim('"');
            if (installLocation != "" && Directory.Exists(installLocation))
            {
                string[] exes = Directory.GetFiles(installLocation, "*Presenter*.exe");
                if (exes.Length > 0)
                {
                    return exes[0];
                }
            }
            return "";
        }
    }
}
