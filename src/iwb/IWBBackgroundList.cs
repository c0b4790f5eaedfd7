/*
 * Keeps all board backgrounds in one list. Positions 0 to 2 hold DRAWING, DESKTOP and
 * MULTI_SINGLE_PEN backgrounds, and each position from _baseOffset (3) on holds a whiteboard.
 * _indexWB is the current whiteboard's 0-based place among the whiteboards, so its list position
 * is 3 + _indexWB; the page methods move it and select the background there. CurrentBkgnd looks up
 * by BkgndNum, so each BkgndNum must equal its list position. AddWhiteBoard sets this for new
 * entries, and RemoveWhiteboard restores it by renumbering.
 */
using System;
using System.Collections.Generic;

namespace iwb
{
    public class IWBBackgroundList
    {
        public static readonly int _baseOffset = 3;

        public List<IWBBackground> _list
            = new List<IWBBackground>();

        private IWBBackground _currentBkgnd;

        public int _indexWB;

        public IWBBackgroundList()
        {
            // add default drawings
            IWBBackground bkg = new IWBBackground(BACKGROUND_MODE.DRAWING, _list.Count);
            _list.Add(bkg);
            _currentBkgnd = bkg;
            _list.Add(new IWBBackground(BACKGROUND_MODE.DESKTOP, _list.Count));
            _list.Add(new IWBBackground(BACKGROUND_MODE.MULTI_SINGLE_PEN, _list.Count));

            _list.Add(new IWBBackground(BACKGROUND_MODE.WHITEBOARD, _list.Count));
        }

        public IWBBackground CurrentBkgnd
        {
            get { return _list[_currentBkgnd.BkgndNum]; }
        }

        public void SetCurrentBkgnd(BACKGROUND_MODE mode)
        {
            // MULTI_SINGLE_PEN maps to position 2 and WHITEBOARD to the current whiteboard. Other
            // modes use their enum value as the position, so DESKTOP (1) gives position 1.
            if (mode == BACKGROUND_MODE.MULTI_SINGLE_PEN)
                _currentBkgnd = _list[2];
            else if (mode == BACKGROUND_MODE.WHITEBOARD)
                _currentBkgnd = _list[_baseOffset + _indexWB];
            else
                _currentBkgnd = _list[(int)mode];
        }

        // by whiteboards, not number
        public void SetCurrentWb(int wb_index)
        {
            _indexWB = wb_index;
            _currentBkgnd = _list[_baseOffset + _indexWB];
        }

        public void AddWhiteBoard(bool isSetWBMode)
        {
            IWBBackground bkgnd = null;

            try
            {
                bkgnd = new IWBBackground(BACKGROUND_MODE.WHITEBOARD, _list.Count);
            }catch (Exception) {
                Console.WriteLine("AddWhiteBoard exception");
            }

            if (bkgnd != null)
            {
                _list.Add(bkgnd);
                if (isSetWBMode)
                    _currentBkgnd = bkgnd;
                // This points at the new last whiteboard even when isSetWBMode is false and the
                // current background stays as it was. If construction threw, nothing is added and
                // the index is untouched.
                _indexWB = GetWhiteBoardCount() - 1;
            }

        }

        public int GetWhiteBoardCount()
        {
            return _list.Count - _baseOffset;
        }

        public List<IWBBackground> getPureWhiteboardList()
        {
            return _list.GetRange(_baseOffset, _list.Count - _baseOffset);
        }

        /// <summary>
        /// Removes the current background and steps _indexWB back one unless it is already 0. For
        /// example, with whiteboards at 3, 4 and 5 and _indexWB at 2, removing position 5 selects
        /// position 4. Removing the only whiteboard adds a fresh one in its place, and the final
        /// loop renumbers every BkgndNum.
        /// </summary>
        public IWBBackground RemoveWhiteboard()
        {
            // free the memory
            CurrentBkgnd.free_memory();
            _list.Remove(CurrentBkgnd);

            // maintain the index wb
            if (_indexWB > 0)
                _indexWB -= 1;

            if (GetWhiteBoardCount() == 0)
            {
                AddWhiteBoard(true);
            }
            else
            {
                _currentBkgnd = _list[_baseOffset + _indexWB];
            }

            for (var i = 0; i < _list.Count; ++i)
                _list[i].BkgndNum = i;

            return _currentBkgnd;
        }

        public IWBBackground wbPageLeft()
        {
            int c = _list.Count - _baseOffset;

            if ((_indexWB < c) && _indexWB > 0)
                _indexWB -= 1;

            _currentBkgnd = _list[_baseOffset + _indexWB];

            return _currentBkgnd;
        }

        public IWBBackground wbPageRight()
        {
            if (_indexWB < _list.Count - _baseOffset - 1)
                _indexWB++;

            _currentBkgnd = _list[_baseOffset + _indexWB];
            return _currentBkgnd;
        }

        public IWBBackground wbPageHome()
        {
            _indexWB = 0;

            _currentBkgnd = _list[_baseOffset + _indexWB];

            return _currentBkgnd;
        }

        public IWBBackground wbPageEnd()
        {
            _indexWB = _list.Count - _baseOffset - 1;

            _currentBkgnd = _list[_baseOffset + _indexWB];

            return _currentBkgnd;
        }

        /// <summary>
        /// The index is 1-based, so 1 selects position 3. It must lie between 1 and
        /// GetWhiteBoardCount(), or the list indexer throws.
        /// </summary>
        public IWBBackground wbPageByIndex(int index)
        {
            _indexWB = index - 1;

            _currentBkgnd = _list[_baseOffset + _indexWB];

            return _currentBkgnd;
        }

        /// <summary>
        /// Returns bkgnd's 1-based place among the whiteboards by matching BkgndNum. For example, a
        /// whiteboard at position 4 gives 2 and sets _indexWB to 1. A background that is not found
        /// yields the whiteboard count.
        /// </summary>
        public int wbPageByIWBBkgnd(IWBBackground bkgnd)
        {
            int index_wb = 0;

            for (int i = _baseOffset; i < _list.Count; ++i)
            {
                if (_list[i].Mode == BACKGROUND_MODE.WHITEBOARD)
                {
                    index_wb++;
                    if (bkgnd.BkgndNum == _list[i].BkgndNum)
                        break;
                }

            }

            _currentBkgnd = bkgnd;
            _indexWB = (index_wb - 1);
            return index_wb;
        }

        public List<IWBBackground> GetWhiteBoardList()
        {
            return _list.GetRange(_baseOffset, _list.Count - _baseOffset);
        }

        public List<IWBBackground> GetWhiteBoardListCopy()
        {
            List<IWBBackground> temp = new List<IWBBackground>();
            
            for (var i = _baseOffset; i < _list.Count; ++i)
            {
                temp.Add(_list[i]);
            }
            return temp;
        }

        public int DesktopKeyNumber
        {
            get { return 0; }
        }
    }
}
