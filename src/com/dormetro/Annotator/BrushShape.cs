namespace com.dormetro.annotator
{
    /// <summary>
    /// Brush shape enumration 
    /// </summary>
    public enum BrushShape
    {
        /// <summary>Line shape</summary>
        line=0,
        /// <summary>Oval shape</summary>
        oval,

        /// <summary>Rectangle shape</summary>
        rect,

        /// <summary>Triangle shape</summary>
        triangle,

        /// <summary>Compass brush shape</summary>
        drawCompass,

        /// <summary>Filled oval brush shape</summary>
        fillOval,

        /// <summary>Filled rectangle brush shape</summary>
        fillRect,

        /// <summary>Filled triangle brush shape</summary>
        fillTriangle,

        /// <summary>Text tool</summary>
        text
    }
}
