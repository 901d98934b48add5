using System;
using System.Net.Sockets;
using BusinessObjects.ThirdParty.BELRALIN.FSSL;
using BusinessObjects.ThirdParty.OMG.CORBA;
namespace BusinessObjects.ThirdParty.BELRALIN.FSSL.rsa
{
	/// <summary> RSA version of ContextData
	/// </summary>
	public partial class RSAContextData:ContextData, System.IDisposable
	{
		private Logger m_logger;
		private int m_id;
		
		/// <summary>
		/// Throws INITIALIZE when ciphers is null or when native endpoint setup returns a negative
		/// result; no context is usable then.
		/// </summary>
		public unsafe RSAContextData(int id, int[] ciphers, string pse_path_arg, string CCLsecurdir_arg, Logger logger)
		{
			m_logger = logger;
			m_id = id;
			
			if (ciphers == null)
			{
				throw new INITIALIZE();
			}
			
			// The paths are passed to native code as ANSI strings in unmanaged memory.
			sbyte * pse_path = (sbyte*) System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(pse_path_arg).ToPointer();
			sbyte * CCLsecurdir = (sbyte*) System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(CCLsecurdir_arg).ToPointer();
			GetCCLSymbols();
			int created = CreateSSLEndPoint(ciphers, pse_path, CCLsecurdir);
			System.Runtime.InteropServices.Marshal.FreeHGlobal((IntPtr)pse_path);
			System.Runtime.InteropServices.Marshal.FreeHGlobal((IntPtr)CCLsecurdir);
			
			if (created < 0)
			{
				if (m_logger.enable_warn())
				{
					m_logger.warn("Can't initialize RSA context");
				}
				throw new INITIALIZE();
			}
		}
		
		public virtual int id()
		{
			return m_id;
		}
		
		/// <summary> Create a new SSLSocket and its connect method is called from the connect method of
		/// the RSAContextData.
		/// </summary>
		/// <param name="socket">is a socket instance.</param>
		/// <returns> An SSL socket instance.</returns>
		public unsafe virtual ISSLSocket connect(Socket socket)
		{
			// The handshake runs inside the lock, so connects and accepts on one context never
			// overlap.
			System.Threading.Monitor.Enter(this); // synchronized(this)
			try
			{
				// A null context means this instance was destroyed, so NO_RESOURCES is thrown
				// instead of creating a socket.
				SSL_CTX ** ctxcopy = ctx_;
				if (ctxcopy != null)
				{
					ISSLSocket link = new SSLSocket(socket, ctxcopy);
					link.connect();
					return link;
				}
				else
				{
					throw new NO_RESOURCES();
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(this);
			}
		}
		
		/// <summary> Create a new SSLSocket and its accept method is called from the accept method of
		/// the RSAContextData.
		/// </summary>
		/// <param name="socket">is a socket instance.</param>
		/// <returns> An SSL socket instance.</returns>
		public unsafe virtual ISSLSocket accept(Socket socket)
		{
			System.Threading.Monitor.Enter(this); // synchronized(this)
			try
			{
				SSL_CTX ** ctxcopy = ctx_;
				if (ctxcopy != null)
				{
					ISSLSocket link = new SSLSocket(socket, ctxcopy);
					link.accept();
					return link;
				}
				else
				{
					throw new NO_RESOURCES();
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(this);
			}
		}
		
		public virtual Logger logger()
		{
			return m_logger;
		}
		
		public unsafe virtual bool destroyed()
		{
			// Takes the same lock as connect and accept, so the result matches what they would
			// see.
			System.Threading.Monitor.Enter(this); // synchronized(this)
			try
			{
				return ctx_ == null;
			}
			finally
			{
				System.Threading.Monitor.Exit(this);
			}
		}

        public void Dispose()
		{
            Dispose(true); 
			// Dispose(true) has already run, so the finalizer is skipped.
			GC.SuppressFinalize(this); 
		}

        private unsafe SSL_CTX** ctx_;
        private unsafe BIO_CONN* bio_write, bio_read;
    }
}
