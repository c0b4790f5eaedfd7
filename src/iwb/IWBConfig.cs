/*
 * Loads and keeps the user's drawing settings in an XML configuration file under the roaming
 * application-data folder. Setting's constructor writes an empty file if none exists and opens it
 * through ConfigurationManager. For each named section it either reads the stored one or adds a
 * new one with built-in defaults, then saves, so the file ends up holding every section. The
 * public section fields are live objects shared with callers, who change their properties and call
 * Save to write them back. The ConfigurationSection subclasses define each stored property, and
 * several of their getters fall back to a fixed value when the stored one can't be cast.
 */
using System;
using System.Configuration;
using System.Drawing;
using System.Globalization;
using System.IO;
using Microsoft.Win32;

namespace iwb
{
    public class Setting
    {
        /// <summary>
        /// The opened configuration that every section field belongs to. Save and ResetDefault need
        /// the constructor to have assigned it.
        /// </summary>
        Configuration config;

        public ColorSizeSection color1;
        public ColorSizeSection color2;

        public CustomColorSection custom_color1;
        public CustomColorSection custom_color2;

        public ColorSizeSection eraser;
        public ColorSizeSection eraser_transparent;
        public ColorSizeSection shape;
        public ColorSizeSection text;

        public LanguageSection language;

        public AudioSelectionSection audio_selection_index;

        /// <summary>
        /// Turns the stored PenTypeStyle bit mask into PEN_TYPE flags. The result always starts as
        /// PEN_TYPE_PEN, and each tested bit ORs in one more flag; bit 0x01 and bits above 0x10 are
        /// not tested. For example, styleFlag 10 (0x0A) has bits 0x02 and 0x08 set and gives PEN |
        /// FOUNTAIN | DISAPPEAR. The stored default 1 gives PEN alone.
        /// </summary>
        public static PEN_TYPE convertPenTypeStyle(int styleFlag)
        {
            PEN_TYPE penType = PEN_TYPE.PEN_TYPE_PEN;

            if ((styleFlag & 0x02) == 0x02) //0010
                penType = penType | PEN_TYPE.PEN_TYPE_FOUNTAIN;

            if ((styleFlag & 0x08) == 0x08) //1000
                penType = penType | PEN_TYPE.PEN_TYPE_DISAPPEAR;

            if ((styleFlag & 0x04) == 0x04) //0100
                penType = penType | PEN_TYPE.PEN_TYPE_SPEED_SIZED;

            if ((styleFlag & 0x10) == 0x10) //10000
                penType = penType | PEN_TYPE.PEN_TYPE_TRANSLUCENT_COLOR;

            return penType;
        }

        /// <summary>
        /// Reads the InstallLocation value from the machine-wide key first and the per-user key
        /// second. It returns the first value found as a string, or an empty string when neither
        /// key holds one. Registry.GetValue yields null here both when the key is absent and when
        /// the value is absent.
        /// </summary>
        private static string GetAnnotatorInstallLocation()
        {
           
            string keyLM = @"HKEY_LOCAL_MACHINE\SOFTWARE\DORMETRO\Annotator";
            var valueInLM = Registry.GetValue(keyLM, "InstallLocation", null);
            string keyCU = @"HKEY_CURRENT_USER\SOFTWARE\DORMETRO\Annotator";
            var valueInCU = Registry.GetValue(keyCU, "InstallLocation", null);
            string path = "";
            if (valueInLM != null)
            {
                path = valueInLM.ToString();
               
            }
            else if (valueInCU != null)
            {
                path = valueInCU.ToString();
            }
               
            
            return path;
        }

        public Setting()
        {
            // The file sits in the per-user roaming application-data folder, so each Windows user
            // has separate settings.
            string config_path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\DORMETRO\\Annotator\\Annotator.config";
            if (!File.Exists(config_path))
            {
                // WriteAllLines does not create missing folders. If this write fails for any
                // reason, the exception is swallowed and the constructor goes on to open the path.
                try
                {
                    // A bare root element gives ConfigurationManager a well-formed file to open
                    // and add sections to.
                    string[] lines ={
                        "<?xml version=\"1.0\" encoding=\"utf-8\" ?>",
                 "<configuration>",
                 "</configuration>"
                };
                    File.WriteAllLines(config_path, lines);
                }
                catch (Exception) { }
                
            }
            try
            {
                ExeConfigurationFileMap configFile = new ExeConfigurationFileMap();
                configFile.ExeConfigFilename = config_path;
                // ConfigurationUserLevel.None with a mapped ExeConfigFilename makes this single
                // file the configuration that is both read and written.
                config = ConfigurationManager.OpenMappedExeConfiguration(configFile
                  , ConfigurationUserLevel.None);



                // Every section follows the same pattern. A missing section is created with its
                // defaults and added, so the Save below writes it; a present one is cast to its
                // section type and its stored values are used. For example, on a first run color1
                // is added with width 5 and pure red.
                if (config.Sections["color1"] == null)
                {
                    color1 = new ColorSizeSection
                    {
                        PenWidth = 5,
                        Color = Color.FromArgb(255, 0, 0)
                    };
                    config.Sections.Add("color1", color1);
                }
                else
                    color1 = (ColorSizeSection)config.Sections["color1"];

                if (config.Sections["color2"] == null)
                {
                    color2 = new ColorSizeSection
                    {
                        PenWidth = 5,
                        Color = Color.FromArgb(118, 185, 0)
                    };
                    config.Sections.Add("color2", color2);
                }
                else
                    color2 = (ColorSizeSection)config.Sections["color2"];

                if (config.Sections["eraser"] == null)
                {
                    eraser = new ColorSizeSection
                    {
                        PenWidth = 20,
                        Color = Color.FromArgb(255, 0x01, 0x01, 0x01)
                    };
                    config.Sections.Add("eraser", eraser);
                }
                else
                    eraser = (ColorSizeSection)config.Sections["eraser"];

               
               
                if (config.Sections["eraser_transparent"] == null)
                {
                    // Alpha 0 makes this colour fully transparent.
                    eraser_transparent = new ColorSizeSection
                    {
                        PenWidth = 20,
                        Color = Color.FromArgb(0, Color.Transparent)
                    };
                    config.Sections.Add("eraser_transparent", eraser_transparent);
                }
                else
                    eraser_transparent = (ColorSizeSection)config.Sections["eraser_transparent"];

              

                if (config.Sections["shape"] == null)
                {
                    // The object initializer runs after ColorSizeSection's constructor and
                    // replaces only the properties it names.
                    shape = new ColorSizeSection
                    {
                        PenWidth = 3,
                        Color = Color.FromArgb(255, 230, 0),
                        DrawShape = DRAWING_MODE.LINE
                    };
                    config.Sections.Add("shape", shape);
                }
                else
                {
                    shape = (ColorSizeSection)config.Sections["shape"];
                    // Only the seven shape modes listed are accepted for the shape section. Any
                    // other stored DrawShape, such as PEN, is reset to LINE in memory and written
                    // back by the Save below.
                    if (shape.DrawShape != DRAWING_MODE.LINE &&
                        shape.DrawShape != DRAWING_MODE.RECTANGLE &&
                        shape.DrawShape != DRAWING_MODE.CIRCLE &&
                        shape.DrawShape != DRAWING_MODE.TRIANGLE &&
                        shape.DrawShape != DRAWING_MODE.FILL_RECTANGLE &&
                        shape.DrawShape != DRAWING_MODE.FILL_CIRCLE &&
                        shape.DrawShape != DRAWING_MODE.FILL_TRIANGLE)
                    {
                        shape.DrawShape = DRAWING_MODE.LINE;   
                    }
                }

                if (config.Sections["text"] == null)
                {
                    text = new ColorSizeSection
                    {
                        PenWidth = 25,
                        Color = Color.Red
                    };
                    config.Sections.Add("text", text);
                }
                else
                    text = (ColorSizeSection)config.Sections["text"];

                // Defaults to "en". An empty stored Lang is resolved later by LanguageSection's
                // getter.
                if (config.Sections["language"] == null)
                {
                    language = new LanguageSection
                    {
                        Lang = "en"
                    };
                    config.Sections.Add("language", language);
                }
                else
                    language = (LanguageSection)config.Sections["language"];

                if (config.Sections["custom_color1"] == null)
                {
                    custom_color1 = new CustomColorSection()
                    {
                        Color = Color.FromArgb(130, 33, 43)
                    };
                    config.Sections.Add("custom_color1", custom_color1);
                }
                else
                    custom_color1 = (CustomColorSection)config.Sections["custom_color1"];

                if (config.Sections["custom_color2"] == null)
                {
                    custom_color2 = new CustomColorSection()
                    {
                        Color = Color.FromArgb(107, 147, 183)
                    };
                    config.Sections.Add("custom_color2", custom_color2);
                }
                else
                    custom_color2 = (CustomColorSection)config.Sections["custom_color2"];


                if (config.Sections["audio_selection_index"] == null)
                {
                    audio_selection_index = new AudioSelectionSection()
                    {
                        MyAudioSelect = ""
                    };
                    config.Sections.Add("audio_selection_index", audio_selection_index);
                }
                else
                    audio_selection_index = (AudioSelectionSection)config.Sections["audio_selection_index"];


                // Full mode writes every property, including those equal to their defaults, so the
                // file lists all values explicitly.
                config.Save(ConfigurationSaveMode.Full);
            }
            catch (Exception e)
            {
                // Any failure while opening, casting or saving is printed and deletes the file, so
                // the next start rebuilds it from defaults. Section fields not reached before the
                // failure stay null for the rest of this run.
                Console.WriteLine(e.ToString());
                File.Delete(config_path);
            }
        }

        /// <summary>
        /// Replaces every section with a new one holding the same defaults the Setting constructor
        /// gives a missing section, then saves. Callers still holding the old section objects no
        /// longer see what is stored.
        /// </summary>
        public void ResetDefault()
        {
            // Clearing first lets each section name be added again below.
            config.Sections.Clear();

            color1 = new ColorSizeSection { PenWidth = 5, Color = Color.FromArgb(255, 0, 0) };
            config.Sections.Add("color1", color1);
            
            color2 = new ColorSizeSection { PenWidth = 5, Color = Color.FromArgb(118, 185, 0) };
            config.Sections.Add("color2", color2);

            
            eraser = new ColorSizeSection { PenWidth = 20, Color = Color.FromArgb(255, 0x01, 0x01, 0x01) };
            config.Sections.Add("eraser", eraser);

            eraser_transparent = new ColorSizeSection { PenWidth = 20, Color = Color.FromArgb(0, Color.Transparent) };
            config.Sections.Add("eraser_transparent", eraser_transparent);
            
            shape = new ColorSizeSection { PenWidth = 3, Color = Color.FromArgb(255, 230, 0), DrawShape = DRAWING_MODE.LINE };
            config.Sections.Add("shape", shape);

            text = new ColorSizeSection { PenWidth = 25, Color = Color.Red };
            config.Sections.Add("text", text);

            language = new LanguageSection();
            config.Sections.Add("language", language);

            custom_color1 = new CustomColorSection();
            config.Sections.Add("custom_color1", custom_color1);

            custom_color2 = new CustomColorSection { Color = Color.FromArgb(107, 147, 183) };
            config.Sections.Add("custom_color2", custom_color2);

            audio_selection_index = new AudioSelectionSection();
            config.Sections.Add("audio_selection_index", audio_selection_index);

            Save();
        }

        /// <summary>
        /// Writes every section in full. Changes made to the section fields reach the file only
        /// through this call or ResetDefault.
        /// </summary>
        public void Save()
        {
            config.Save(ConfigurationSaveMode.Full);
        }
    }

    /// <summary>
    /// Stores one tool's colour, width, drawing mode and pen-type bit mask.
    /// </summary>
    public sealed class ColorSizeSection : System.Configuration.ConfigurationSection
    {
        /// <summary>
        /// These values apply to any section created in code. The initializers in Setting then
        /// replace only what they name, so eraser keeps DrawShape PEN.
        /// </summary>
        public ColorSizeSection()
        {
            Color = Color.White;
            PenWidth = 5;
            DrawShape = DRAWING_MODE.PEN;
        }

        [ConfigurationProperty("Color", DefaultValue = "Red")]
        public Color Color
        {
            get
            {
                try
                {
                    // A stored value that can't be cast to Color yields Red rather than an
                    // exception.
                    return (Color)this["Color"];
                }
                catch
                {
                    return Color.Red;
                }
            }
            set
            {
                this["Color"] = value;
            }
        }

        [ConfigurationProperty("PenWidth", DefaultValue = "5")]
        public int PenWidth
        {
            get 
            {
                try
                {
                    // Falls back to 5 when the stored value isn't an int.
                    return (int)this["PenWidth"];
                }
                catch
                {
                    return 5;
                }
            }
            set 
            { 
                this["PenWidth"] = value; 
            }
        }

        [ConfigurationProperty("DrawShape", DefaultValue = "PEN")]
        public DRAWING_MODE DrawShape
        {
            // Unlike the neighbouring getters, this cast has no fallback. If it throws inside the
            // Setting constructor, the catch there deletes the file.
            get { return (DRAWING_MODE)this["DrawShape"]; }
            set { this["DrawShape"] = value; }
        }

        /// <summary>
        /// Holds the bit mask decoded by Setting.convertPenTypeStyle. It falls back to 1, plain
        /// pen, when the stored value isn't an int.
        /// </summary>
        [ConfigurationProperty("PenTypeStyle", DefaultValue = 1)]//default is PEN_TYPE.PEN_TYPE_PEN
        public int PenTypeStyle
        {
            get
            {
                try
                {
                    return (int)this["PenTypeStyle"];
                }
                catch
                {
                    return 1;
                }
            }
            set { this["PenTypeStyle"] = value; }
        }   
    }

    /// <summary>
    /// Stores a single colour, with the same Red fallback as ColorSizeSection and a constructor
    /// default of (130, 33, 43).
    /// </summary>
    public sealed class CustomColorSection : System.Configuration.ConfigurationSection
    {
        public CustomColorSection()
        {
            Color = Color.FromArgb(130, 33, 43);
        }

        [ConfigurationProperty("Color", DefaultValue = "Red")]
        public Color Color
        {
            get
            {
                try
                {
                    return (Color)this["Color"];
                }
                catch
                {
                    return Color.Red;
                }
            }
            set
            {
                this["Color"] = value;
            }
        }
    }

    /// <summary>
    /// Keeps a font as a family-name string plus an integer size. GetFont builds a new FontFamily
    /// from the name on each call, and SetFont stores only the family's Name. FontFamily's
    /// constructor throws if no installed family has that name.
    /// </summary>
    public sealed class FontSection : System.Configuration.ConfigurationSection
    {
        public FontSection()
        {

        }

        [ConfigurationProperty("Font", DefaultValue = "Arial")]
        public string Font
        {
            get
            {
                return (string)this["Font"];
            }
            set
            {
                this["Font"] = value;
            }
        }

        [ConfigurationProperty("Size", DefaultValue = "12")]
        public int Size
        {
            get
            {
                return (int)this["Size"];
            }
            set
            {
                this["Size"] = value;
            }
        }

        public FontFamily GetFont()
        {
            return new FontFamily(Font);
        }

        public void SetFont(FontFamily font)
        {
            Font = font.Name;
        }
    }

    public sealed class SaveSection : System.Configuration.ConfigurationSection
    {
        /// <summary>
        /// Path starts as the user's Documents folder (SpecialFolder.Personal).
        /// </summary>
        public SaveSection()
        {
            Path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        }

        [ConfigurationProperty("Path", DefaultValue = "")]
        public string Path
        {
            set
            {
                this["Path"] = value;
            }

            get
            {
                return (string)this["Path"];
            }
        }

        [ConfigurationProperty("Filename", DefaultValue = "capture.jpg")]
        public string Filename
        {
            set
            {
                this["Filename"] = value;
            }
            get
            {
                return (string)this["Filename"];
            }
        }

        /// <summary>
        /// Has only a getter, so this class never changes it. It returns whatever the file holds or
        /// the attribute default.
        /// </summary>
        [ConfigurationProperty("LastDirectoryName", DefaultValue = "DORMETRO_Default")]
        public string LastDirectoryName
        {
            get
            {
                return (string)this["LastDirectoryName"];
            }
        }

        [ConfigurationProperty("SavingType", DefaultValue = "0")]
        public int SavingType
        {
            set
            {
                this["SavingType"] = value;
            }
            get
            {
                return (int)this["SavingType"];
            }
        }

        [ConfigurationProperty("SavingPreString", DefaultValue = "")]
        public string SavingPreString
        {
            set
            {
                this["SavingPreString"] = value;
            }
            get
            {
                return (string)this["SavingPreString"];
            }
        }

    }

    /// <summary>
    /// Holds integer settings with attribute defaults. None of the getters has a fallback, so each
    /// cast needs the stored value to be an int.
    /// </summary>
    public sealed class WebcamSection : System.Configuration.ConfigurationSection
    {
        public WebcamSection()
        {
        }

        [ConfigurationProperty("Exposure", DefaultValue = "5")]
        public int Exposure
        {
            get
            {
                return (int)this["Exposure"];
            }
            set
            {
                this["Exposure"] = value;
            }
        }


        [ConfigurationProperty("Width", DefaultValue = "640")]
        public int Width
        {
            get
            {
                return (int)this["Width"];
            }
            set
            {
                this["Width"] = value;
            }
        }


        [ConfigurationProperty("Height", DefaultValue = "480")]
        public int Height
        {
            get
            {
                return (int)this["Height"];
            }
            set
            {
                this["Height"] = value;
            }
        }



        [ConfigurationProperty("Zoom", DefaultValue = "1")]
        public int Zoom
        {
            get
            {
                return (int)this["Zoom"];
            }
            set
            {
                this["Zoom"] = value;
            }
        }

        [ConfigurationProperty("Flip", DefaultValue = "0")]
        public int Flip
        {
            get
            {
                return (int)this["Flip"];
            }
            set
            {
                this["Flip"] = value;
            }
        }
    }

    public sealed class LanguageSection : System.Configuration.ConfigurationSection
    {
        public LanguageSection()
        {
        }

        [ConfigurationProperty("Lang", DefaultValue = "en")]
        public string Lang
        {
            // An empty stored value means the setting follows the installed Windows UI language.
            // Its two-letter code is returned, except that "zh" becomes "zh-tw". For example, with
            // Lang empty on a Chinese system this returns zh-tw, and with Lang "fr" it returns fr
            // unchanged. The resolved value is never written back.
            get
            {
                string lang = this["Lang"].ToString();
                if (lang == string.Empty)
                {
                    lang = CultureInfo.InstalledUICulture.TwoLetterISOLanguageName;
                    if (lang.CompareTo("zh") == 0)
                    {
                        lang = "zh-tw";
                    }
                }
               
                return lang;
            }
            set
            {
                this["Lang"] = value;
            }
        }
    }

    /// <summary>
    /// Stores one string, MyAudioSelect (the chosen audio device), which defaults to "" and is read back without a fallback.
    /// </summary>
    public sealed class AudioSelectionSection : ConfigurationSection
    {
        public AudioSelectionSection()
        {
        }

        [ConfigurationProperty("MyAudioSelect", DefaultValue = "")]
        public string MyAudioSelect
        {
            get
            {
                return (string)this["MyAudioSelect"];
            }
            set
            {
                this["MyAudioSelect"] = value;
            }
        }
    }



}
