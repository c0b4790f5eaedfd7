namespace com.dormetro.annotator
{
    /// <summary>
    /// Product names used in the registry key (Software\DORMETRO\prjName), the settings folder
    /// (%APPDATA%\DORMETRO\prjName) and the recordings folder (Documents\DORMETRO_prjName2)
    /// </summary>
    public static class ProjectInfo
    {
        public static string prjName = "Annotator";
        public static string prjName2 = "Annotator";
    }
}
