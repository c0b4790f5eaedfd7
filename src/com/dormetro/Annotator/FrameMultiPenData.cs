namespace com.dormetro.annotator
{
    /// <summary>
    /// Pen data of the driver together with the frame the pen belongs to
    /// </summary>
    public class FrameMultiPenData : iw_driver.IPC.MultiPenData
    {
        /// <summary>
        /// Frame the pen belongs to
        /// </summary>
        public int in_frame_id = 0;
        /// <summary>
        /// Contructor
        /// </summary>
        public FrameMultiPenData()
        {
            this.pen_action = Pen_Action.PEN_UNKNOWN;
        }

        /// <summary>
        /// Copy with driver's multipendata
        /// </summary>
        public FrameMultiPenData(iw_driver.IPC.MultiPenData pd)
        {
            this.pen_action = pd.pen_action;
            this.have_data = pd.have_data;
            this.pen_id = pd.pen_id;
            this.X = pd.X;
            this.Y = pd.Y;
        }
    }
}
