using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using com.dormetro.iw_driver.IPC;
using Xunit;

public class PenIpcTests
{
    [Fact]
    public void PenDataSentByTheDriverReachesTheRegisteredHandlerIntact()
    {
        // The program's side: the channel and the well-known singleton, as IPC_Server registers them
        // (ensureSecurity false: Mono's IpcChannel has no secured mode).
        string channel = "DORMETRO_Annotator_Test_" + Guid.NewGuid().ToString("N");
        var ipc = new IpcChannel(channel);
        ChannelServices.RegisterChannel(ipc, false);
        RemotingConfiguration.RegisterWellKnownServiceType(typeof(RemoteObject), "RemoteObject.rem", WellKnownObjectMode.Singleton);
        MultiPenData[] received = null;
        RemoteObject.drawMultiPenData = penData => received = penData;
        try
        {
            // The driver's side.
            var remote = (RemoteObject)Activator.GetObject(typeof(RemoteObject), "ipc://" + channel + "/RemoteObject.rem");
            var down = new MultiPenData { pen_id = 2, X = 310, Y = 420, have_data = true, pen_action = MultiPenData.Pen_Action.PEN_DOWN };
            var move = new MultiPenData { pen_id = 3, X = 5, Y = 6, have_data = true, pen_action = MultiPenData.Pen_Action.PEN_MOVE };
            remote.MultiPenData(new[] { down, move });

            Assert.True(RemotingServices.IsTransparentProxy(remote));
            Assert.NotNull(received);
            Assert.Equal(2, received.Length);
            Assert.NotSame(down, received[0]);
            Assert.Equal(new object[] { 2, 310, 420, true, MultiPenData.Pen_Action.PEN_DOWN },
                new object[] { received[0].pen_id, received[0].X, received[0].Y, received[0].have_data, received[0].pen_action });
            Assert.Equal(new object[] { 3, 5, 6, MultiPenData.Pen_Action.PEN_MOVE },
                new object[] { received[1].pen_id, received[1].X, received[1].Y, received[1].pen_action });
        }
        finally
        {
            RemoteObject.drawMultiPenData = null;
            ChannelServices.UnregisterChannel(ipc);
        }
    }
}
