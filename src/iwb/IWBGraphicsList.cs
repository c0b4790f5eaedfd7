/*
 * Stores, for each int key, an UndoRedoList and a list of WinForms Labels. The Undo list holds the
 * items in effect and the Redo list holds the undone ones. AddItem pushes onto Undo, and Undo2Redo
 * and Redo2Undo move the last item between the two lists, so each works like a stack.
 * RemoveShapeList deletes a key and shifts every higher key down by one in both dictionaries.
 * Clone uses MemberwiseClone, so a clone shares both dictionaries and bgImage with the original.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace iwb
{
    [Serializable]
    public class IWBGraphicsList : ICloneable
    {
        public object bgImage;

        private Dictionary<int, UndoRedoList> _listUndoRedo;
        private Dictionary<int, List<Label>> _listLabel;

        public object Clone()
        {
            return this.MemberwiseClone();
        }

        public IWBGraphicsList()
        {
            _listUndoRedo = new Dictionary<int, UndoRedoList>();
            _listLabel = new Dictionary<int, List<Label>>();
        }

        /// <summary>
        /// This empties the key's lists but keeps the key, so no other key is renumbered, unlike
        /// RemoveShapeList.
        /// </summary>
        public void clearAll_at_Key(int key)
        {
            if (_listUndoRedo.ContainsKey(key))
            {
                UndoRedoList urList = _listUndoRedo[key];
                urList.Undo.Clear();
                urList.Redo.Clear();
            }
            if (_listLabel.ContainsKey(key))
            {
                List<Label> labels = _listLabel[key];
                labels.Clear();
            }
        }

        public void AddItem(int key, UndoRedo item)
        {
            if (_listUndoRedo.ContainsKey(key))
            {
                _listUndoRedo[key].Undo.Add(item);
            }
            else
            {
                // A key seen for the first time gets a new UndoRedoList built from the item.
                _listUndoRedo.Add(key, new UndoRedoList(item));
            }
        }

        public void AddLabel(int key, Label label)
        {
            if (_listLabel.ContainsKey(key))
            {
                _listLabel[key].Add(label);
            }
            else
            {
                List<Label> labels = new List<Label>();
                labels.Add(label);
                _listLabel.Add(key, labels);
            }
        }

        /// <summary>
        /// Replaces the first label at this key that Equals the given one. An unknown key or label
        /// changes nothing.
        /// </summary>
        public void EditLabel(int key, Label label)
        {
            if (_listLabel.ContainsKey(key))
            {
                for (int i = 0; i < _listLabel[key].Count; i++)
                {
                    if (_listLabel[key][i].Equals(label))
                    {
                        _listLabel[key][i] = label;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// The key must exist and GetUndoCount(key) must be above 0, or the dictionary or list
        /// indexer throws.
        /// </summary>
        public UndoRedo Undo2Redo(int key)
        {
            // move last undo item to redo

            int idx = _listUndoRedo[key].Undo.Count - 1;
            UndoRedo item = _listUndoRedo[key].Undo[idx];

            _listUndoRedo[key].Undo.RemoveAt(idx);
            _listUndoRedo[key].Redo.Add(item);

            return item;
        }

        /// <summary>
        /// Returns null when Redo is empty, but the key must still exist.
        /// </summary>
        public UndoRedo Redo2Undo(int key)
        {
            // move last redo item to undo
            if (_listUndoRedo[key].Redo.Count > 0)
            {
                int idx = _listUndoRedo[key].Redo.Count - 1;
                UndoRedo item = _listUndoRedo[key].Redo[idx];
                _listUndoRedo[key].Redo.RemoveAt(idx);
                _listUndoRedo[key].Undo.Add(item);

                return item;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the live Undo list, so changing the result changes the stored history. An
        /// unknown key gives null.
        /// </summary>
        public List<UndoRedo> getRealShapeList(int key)
        {
            if (_listUndoRedo.ContainsKey(key))
            {
                return _listUndoRedo[key].Undo;
            }else{
                return null;
            }
        }

        // only retrieve undo list or None
        public List<UndoRedo> GetShapeList(int key)
        {
            // Builds a new list in the stored order: the loop copies backwards and Reverse undoes
            // that, so [a, b, c] becomes c, b, a and then a, b, c. An unknown key gives an empty
            // list.
            List<UndoRedo> list = new List<UndoRedo>();

            if (_listUndoRedo.ContainsKey(key))
            {
                List<UndoRedo> undo = _listUndoRedo[key].Undo;

                for (int i = undo.Count - 1; i >= 0; i--)
                {
                    list.Add(undo[i]);
                }
            }
            list.Reverse();
            return list;
        }

        public void RemoveShapeList(int key)
        {
            if (_listUndoRedo.ContainsKey(key))
                _listUndoRedo.Remove(key);

            // Keys above the removed one move down by one, so keys 0, 1, 2, 3 with 1 removed
            // become 0, 1 (old 2), 2 (old 3). A new dictionary is built because keys cannot be
            // changed while the dictionary is being enumerated.
            Dictionary<int, UndoRedoList> renumberedUndoRedo = new Dictionary<int, UndoRedoList>();
            foreach (KeyValuePair<int, UndoRedoList> kvp in _listUndoRedo)
            {
                Console.WriteLine("Key = {0}, Value = {1}", kvp.Key, kvp.Value);
                if (kvp.Key > key)
                {
                    renumberedUndoRedo.Add(kvp.Key - 1, kvp.Value);
                }
                else
                {
                    renumberedUndoRedo.Add(kvp.Key, kvp.Value);
                }
                
            }
            _listUndoRedo = renumberedUndoRedo;

            if (_listLabel.ContainsKey(key))
                _listLabel.Remove(key);

            Dictionary<int, List<Label>> renumberedLabel = new Dictionary<int, List<Label>>();
            foreach (KeyValuePair<int, List<Label>> kvp in _listLabel)
            {
                renumberedLabel.Add(kvp.Key > key ? kvp.Key - 1 : kvp.Key, kvp.Value);
            }
            _listLabel = renumberedLabel;
        }

        /// <summary>
        /// The given list itself becomes Undo, so the caller and this object share it. The Redo
        /// list of an existing key is kept.
        /// </summary>
        public void SetShapeList(int key, List<UndoRedo> undoRedoList)
        {
            if (_listUndoRedo.ContainsKey(key))
            {
                _listUndoRedo[key].Undo = undoRedoList;
            }
            else
            {
                UndoRedoList urList = new UndoRedoList();
                urList.Undo = undoRedoList;
                _listUndoRedo.Add(key, urList);
            }
        }

        public int GetUndoCount(int key)
        {
            if (_listUndoRedo.ContainsKey(key))
            {
                return _listUndoRedo[key].Undo.Count;
            }else{
                return 0; 
            }
        }

        public int GetRedoCount(int key)
        {
            if (_listUndoRedo.ContainsKey(key))
                return _listUndoRedo[key].Redo.Count;
            else
                return 0;
        }

        public void ClearRedoList(int key)
        {
            if (_listUndoRedo.ContainsKey(key))
                _listUndoRedo[key].Redo.Clear();
        }

        /// <summary>
        /// The empty list returned for an unknown key is not stored, so labels added to it are
        /// lost; use AddLabel instead.
        /// </summary>
        public List<Label> GetLabelList(int key)
        {
            if (_listLabel.ContainsKey(key))
            {
                return _listLabel[key];
            }
            else
            {
                return new List<Label>();
            }
        }

        public void ClearLabelList(int key)
        {
            if (_listLabel.ContainsKey(key))
            {
                _listLabel[key].Clear();
            }
        }


    }
}
