namespace com.dormetro.annotator
{
    /// <summary>
    /// Enumeration type for the mode of Annotator screen
    /// </summary>
    public enum AnnotatorMode
    {
        /// <summary>Desktop mode</summary>
        DesktopMode,
        /// <summary>Drawing mode</summary>
        DrawingMode,
        /// <summary>Whiteboard mode</summary>
        WhiteBoardMode,
        /// <summary>Multiple pen mode</summary>
        MultipenMode
    }
}
