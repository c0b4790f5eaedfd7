/*
 * Relays arrays of pen events received over .NET Remoting IPC to the handler held in the static
 * drawMultiPenData delegate; MultiPenData is serializable so it travels by value.
 */
using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;


namespace com.dormetro.IS02.IPC
{
    public class RemoteObject : MarshalByRefObject
    {
        public delegate void deleDrawMultiPenData(MultiPenData[] penData);
        /// <summary>
        /// Static, so it is shared by every instance; if it is unset, incoming data is dropped.
        /// </summary>
        public static deleDrawMultiPenData drawMultiPenData = null;

        public void MultiPenData(MultiPenData[] penData)
        {
            if(drawMultiPenData != null)
            {
                drawMultiPenData(penData);
            }
        }
    }

    [Serializable]
    public class MultiPenData
    {
        public enum Pen_Action { PEN_UNKNOWN = 0, PEN_DOWN, PEN_UP, PEN_MOVE };
        public int pen_id;
        public int X;
        public int Y;
        public bool have_data;
        public Pen_Action pen_action;

        public MultiPenData()
        {
            X = 0;
            Y = 0;
            have_data = false;
            pen_action = Pen_Action.PEN_UNKNOWN;
        }

        /// <summary>
        /// Restores the constructor defaults but leaves pen_id unchanged.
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
