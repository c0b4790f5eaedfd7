namespace com.dormetro.annotator
{
    /// <summary>
    /// Submenu tool mode enumeration
    /// </summary>
    public enum SubmenuToolMode
    {
        /// <summary>Measure</summary>
        measurement,

        /// <summary>Shade</summary>
        shade,

        /// <summary>SnapShot</summary>
        snap

    }
}
