namespace com.dormetro.annotator
{
    /// <summary>
    /// Menu Tool enumeration
    /// </summary>
    public enum MenuTool
    {
        /// <summary>Color button (start of the main menu)</summary>
        color_1 = 0,

        /// <summary>Mouse menu button</summary>
        mouse = 1,

        /// <summary>Color button (after mouse/submenu button)</summary>
        color_2 = 2,

        /// <summary>Shape, etc. button</summary>
        shape_1 = 3,

        /// <summary>Eraser menu button</summary>
        eraser = 4,

        /// <summary>Trashcan menu button</summary>
        trashcan = 5,

        /// <summary>Lasso tool menu button</summary>
        lassoTool = 6,

        /// <summary>Measure tool menu button</summary>
        measureTool = 7,

        /// <summary>Undo menu button</summary>
        undo = 8,

        /// <summary>Redo menu button</summary>
        redo = 9,

        /// <summary>Shade tool menu button</summary>
        shade = 10,

        /// <summary>Screenshot menu button</summary>
        snap = 11,

        /// <summary>Record screen menu button</summary>
        record = 12,

        /// <summary>Import image menu button</summary>
        importImg = 13,

        /// <summary>Presenter tool menu button</summary>
        presenterTool=14,

        /// <summary>Keyboard pane button</summary>
        keyboard = 15,

        /// <summary>Stamp menu button</summary>
        stamp = 16,

        /// <summary>Move/scroll (hand) menu button</summary>
        moveScroll = 17
    }
}
