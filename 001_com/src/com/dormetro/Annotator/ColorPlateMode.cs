namespace com.dormetro.Annotator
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
        mode3
    }
}
