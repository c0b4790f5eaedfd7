/*
 * Holds the start-up state for single-instance launching: whether this process is the first
 * instance, and the command-line arguments it received. InstanceProxy derives from
 * MarshalByRefObject, so a remoting client gets a proxy to it. Its instance method writes static
 * properties, so a call made through that proxy updates the values in the process that hosts the
 * object. InstanceCallbackEventArgs carries the same pair as read-only event data.
 */
using System;
using System.Runtime.Remoting;
using System.Security.Permissions;
using System.Runtime.Remoting.Lifetime;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;

namespace SingleInstanceApplication {
	[Serializable, PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
	internal class InstanceProxy : MarshalByRefObject {
		#region Constructor

		public static bool IsFirstInstance
        {
            get;
            internal set;
        }
        public static string[] CommandLineArgs
        {
            get;
            internal set;
        }
        /// <summary>
        /// Both values are replaced together on every call, so the last caller's values are the
        /// ones kept.
        /// </summary>
        public void SetCommandLineArgs(bool isFirstInstance, string[] commandLineArgs) {
			IsFirstInstance = isFirstInstance;
			CommandLineArgs = commandLineArgs;
		}

		#endregion
	}
    public class InstanceCallbackEventArgs : EventArgs {
        #region Constructor - Internal

        internal InstanceCallbackEventArgs(bool isFirstInstance, string[] commandLineArgs) {
            IsFirstInstance = isFirstInstance;
            CommandLineArgs = commandLineArgs;
        }

        #endregion

        #region Properties - Public

        /// <summary>
        /// Gets whether or not this instance was the first instance of the application.
        /// </summary>
        public bool IsFirstInstance
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the command line arguments for this instance.
        /// </summary>
        public string[] CommandLineArgs
        {
            get;
            private set;
        }

        #endregion
    }
}
