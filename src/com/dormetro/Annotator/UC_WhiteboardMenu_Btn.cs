namespace com.dormetro.annotator
{
    /// <summary>
    /// Whiteboard menu button enumeration
    /// </summary>
    public enum UC_WhiteboardMenu_Btn
    {

        /// <summary>Add button</summary>
        ADD,

        /// <summary>Remove button</summary>
        REMOVE,

        /// <summary>Import button</summary>
        IMPORT,

        /// <summary>Export button</summary>
        EXPORT,

        /// <summary>Refresh Thumbnail button</summary>
        REFRESH_THUMB,

        /// <summary>Quick remove (trash the checked thumbnails) button</summary>
        QUICK_REMOVE
    }
}
