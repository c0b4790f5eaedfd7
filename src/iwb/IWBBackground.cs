/*
 * Holds one board background: its mode, its position number, a unique id, a background type and a
 * thumbnail bitmap. A background of any mode except WHITEBOARD gets a blank thumbnail sized to
 * WhiteBoard.wbRect when it is constructed. A whiteboard has no thumbnail until Thumbnail is set.
 * The setter stores a clone of the given bitmap and disposes the previous one, so the caller keeps
 * its own bitmap.
 */
using System;
using System.Drawing;

namespace iwb
{
    // IWB background class
    public class IWBBackground
    {
        private BACKGROUND_MODE _mode;
        /// <summary>
        /// This is the position in IWBBackgroundList's list, which rewrites it after a removal.
        /// </summary>
        private int _number;

        private string _imgPath; // for picture
        private Bitmap _thumbnail;
        /// <summary>
        /// A new GUID is made for each instance and is never changed.
        /// </summary>
        private string _id = Guid.NewGuid().ToString();
        private BACKGROUND_TYPE _type = BACKGROUND_TYPE.EMPTY;

        public BACKGROUND_MODE Mode
        {
            get { return _mode; }
        }
        public int BkgndNum
        {
            get { return _number; }
            set { _number = value; }
        }
        public string ID
        {
            get { return _id; }
        }
        public BACKGROUND_TYPE BkgndType
        {
            get { return _type; }
            set { _type = value; }
        }
        public string ImgPath
        {
            get { return _imgPath; }
        }
        public Bitmap Thumbnail
        {
            get { return _thumbnail; }
            set {
                    if (_thumbnail != null)
                    {
                        _thumbnail.Dispose();
                        _thumbnail = null;
                    }
                    _thumbnail = (Bitmap)value.Clone(); 
            }
        }

        /// <summary>
        /// The field still refers to the disposed bitmap afterwards, so call this only when the
        /// background is being dropped.
        /// </summary>
        public void free_memory()
        {
            if (_thumbnail != null)
            {
                _thumbnail.Dispose();
            }
        }

        public IWBBackground(BACKGROUND_MODE mode, int number)
        {
            _mode = mode;
            _number = number;

            if (mode != BACKGROUND_MODE.WHITEBOARD)
                InitializeThumbnail();
           
        }

        private void InitializeThumbnail()
        {
            Size size = WhiteBoard.wbRect.Size;
            Bitmap bmp = new Bitmap(size.Width, size.Height);

            if (_mode == BACKGROUND_MODE.WHITEBOARD)
            {
                Graphics.FromImage(bmp).Clear(Color.White);
            }

            _thumbnail = bmp;
        }
    }

}
