namespace com.dormetro.Annotator
{    
    /// <summary>
    /// Multipen mode enumeration
    /// </summary>
    public enum MultipenMode
    {

        /// <summary>Use full, single screen</summary>
        noFrame,

        /// <summary>One frame</summary>
        oneFrame,
        
        /// <summary>Cut the screen into two parts</summary>
        twoFrame,

        /// <summary>Cut the screen into three parts</summary>
        threeFrame,

        /// <summary>Cut the screen into four parts</summary>
        fourFrame
    }
}
