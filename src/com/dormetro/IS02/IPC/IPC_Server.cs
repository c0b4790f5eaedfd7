/*
 * Publishes one shared RemoteObject over a named local IPC channel so other processes on the
 * machine can call it. Constructing IPC_Server does all the setup, and any failure is shown in a
 * message box rather than thrown.
 */
using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using com.dormetro.iw_driver.IPC;
using System.Security.Permissions;
using System.Windows.Forms;


namespace com.dormetro.IS02.IPC
{
    public class IPC_Server
    {
        [SecurityPermission(SecurityAction.Demand)]
        public IPC_Server()
        {
            try
            {
                // Create the channel.
                IpcChannel channel = new IpcChannel("DORMETRO_Annotator_Ch");
                // Register the channel.
                ChannelServices.RegisterChannel(channel, true);

                RemotingConfiguration.RegisterWellKnownServiceType(
                typeof(com.dormetro.iw_driver.IPC.RemoteObject),
                "RemoteObject.rem",
                WellKnownObjectMode.Singleton
                );
            }
            catch (Exception err)
            {
                // Errors, such as registering the channel a second time, end here, so the caller
                // gets a constructed object even when setup failed.
                MessageBox.Show(err.ToString());
            }
        }
    }
}
