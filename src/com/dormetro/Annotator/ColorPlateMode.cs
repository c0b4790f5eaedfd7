namespace com.dormetro.annotator
{
    /// <summary>
    /// Enumeration of the color plate mode
    /// </summary>
    public enum ColorPlateMode
    {
        /// <summary>Color plate mode 1</summary>
        mode1,

        /// <summary>Color plate mode 2</summary>
        mode2,

        /// <summary>Color plate mode 3</summary>
        mode3,

        /// <summary>Floating color plate, mode 1</summary>
        float_mode1,

        /// <summary>Floating color plate, mode 2</summary>
        float_mode2,

        /// <summary>Floating color plate, mode 3</summary>
        float_mode3,

        /// <summary>Color plate of the text tool</summary>
        textToolMode
    }
}
