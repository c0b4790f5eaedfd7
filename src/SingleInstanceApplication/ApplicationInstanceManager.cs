/*
 * Keeps one process of an application running. The first process creates the named event
 * "<MachineName>-<name>" and serves an InstanceProxy on an IPC channel of that name and its session. A
 * later process hands its command line (Environment.GetCommandLineArgs: the exe's path first, a file by
 * its full path) to that proxy, sets the event and gets false; the first process then calls its
 * callback with those arguments.
 */
using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Threading;

namespace SingleInstanceApplication {
	public static class ApplicationInstanceManager {
		private const string ProxyUri = "InstanceProxy.rem";

		/// <summary>
		/// True in the first process of <paramref name="name"/>: <paramref name="callback"/> is then called on a
		/// pool thread each time a later process starts. In a later process the arguments are handed over and
		/// false is returned; the caller ends the process.
		/// </summary>
		public static bool CreateSingleInstance(string name, EventHandler<InstanceCallbackEventArgs> callback) {
			EventWaitHandle eventWaitHandle = null;
			string eventName = Environment.MachineName + "-" + name;
			// The event is the Windows session's own, the IPC port the machine's: each session has its port.
			string portName = eventName + "-" + System.Diagnostics.Process.GetCurrentProcess().SessionId;
			bool isFirstInstance = false;

			try {
				eventWaitHandle = EventWaitHandle.OpenExisting(eventName);
			}
			catch {
				isFirstInstance = true;
			}

			if (isFirstInstance) {
				eventWaitHandle = new EventWaitHandle(false, EventResetMode.AutoReset, eventName);
				// Left open while the process runs: the event's name lasts only as long as a handle to it.
				ThreadPool.RegisterWaitForSingleObject(eventWaitHandle, WaitOrTimerCallback, callback, Timeout.Infinite, false);

				// Named channels: Mono gives its IPC client and server channels one default name, which can be taken.
				ChannelServices.RegisterChannel(new IpcServerChannel(portName, portName), false);
				RemotingConfiguration.RegisterWellKnownServiceType(typeof(InstanceProxy), ProxyUri, WellKnownObjectMode.Singleton);
			}
			else {
				ChannelServices.RegisterChannel(new IpcClientChannel(portName + " client", new BinaryClientFormatterSinkProvider()), false);
				InstanceProxy proxy = (InstanceProxy)Activator.GetObject(typeof(InstanceProxy), "ipc://" + portName + "/" + ProxyUri);
				// The first process has its own working folder: a file is handed on by its full path.
				string[] args = Environment.GetCommandLineArgs();
				for (int i = 1; i < args.Length; i++)
					if (System.IO.File.Exists(args[i]))
						args[i] = System.IO.Path.GetFullPath(args[i]);
				proxy.SetCommandLineArgs(false, args);
				eventWaitHandle.Set();
				eventWaitHandle.Close();
			}
			return isFirstInstance;
		}

		private static void WaitOrTimerCallback(object state, bool timedOut) {
			EventHandler<InstanceCallbackEventArgs> callback = state as EventHandler<InstanceCallbackEventArgs>;
			if (callback != null)
				callback(null, new InstanceCallbackEventArgs(InstanceProxy.IsFirstInstance, InstanceProxy.CommandLineArgs));
		}
	}
}
