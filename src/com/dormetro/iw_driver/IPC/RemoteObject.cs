/*
 * Forwards batches of pen events from a remoting client to the single handler stored in the shared
 * static drawMultiPenData; set the handler before calls arrive, or the batches are dropped.
 */
using System;
using System.Runtime.Remoting;

namespace com.dormetro.iw_driver.IPC
{
    public class RemoteObject : MarshalByRefObject
    {
        
        /// <summary>
        /// Static, so every remoted instance calls this one handler.
        /// </summary>
        public static deleDrawMultiPenData drawMultiPenData = null;
        public delegate void deleDrawMultiPenData(MultiPenData[] penData);
        public void MultiPenData(MultiPenData[] penData)
        {
            if (drawMultiPenData != null)
            {
                drawMultiPenData(penData);
            }
        }

    }
    /// <summary>
    /// Serializable, so the pen data is copied by value across the remoting boundary.
    /// </summary>
    [Serializable()]
    public class MultiPenData
    {
        public int pen_id;
        public int X;
        public int Y;
        public bool have_data;
        public Pen_Action pen_action;
        public enum Pen_Action
        {
            PEN_UNKNOWN = 0, PEN_DOWN = 1, PEN_UP = 2, PEN_MOVE = 3
        }
        public MultiPenData()
        {
            X = 0;
            Y = 0;
            have_data = false;
            pen_action = Pen_Action.PEN_UNKNOWN;
        }
        /// <summary>
        /// Restores the constructor defaults but keeps pen_id.
        /// </summary>
        public void resetData()
        {
            X = 0;
            Y = 0;
            have_data = false;
            pen_action = Pen_Action.PEN_UNKNOWN;
        }
    }
}
