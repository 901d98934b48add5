// Stand-in for the plug-in host that loads this library (its FSSL interfaces, logger and
// cipher constants) and for the ORB's CORBA exceptions: only what the rsa files use.
using System;
using System.Net;
using System.Net.Sockets;

namespace BusinessObjects.ThirdParty.BELRALIN.FSSL
{
	public interface FSSLImpl
	{
		ContextData createContextData(int id, int[] ciphers, string pse_path_arg, string CCLsecurdir_arg, Logger logger);
		ContextData createAnonContextData(int id, int[] ciphers, string pse_path_arg, string CCLsecurdir_arg, Logger logger);
	}

	public interface ContextData
	{
		int id();
		ISSLSocket connect(Socket socket);
		ISSLSocket accept(Socket socket);
		Logger logger();
		bool destroyed();
	}

	public interface ISSLSocket : IDisposable
	{
		EndPoint RemoteEndPoint { get; }
		EndPoint LocalEndPoint { get; }
		Certificate[] getPeerCertificateChain();
		int getPeerCipher();
		void SetSocketOption(SocketOptionLevel optionLevel, SocketOptionName optionName, int optionValue);
		void connect();
		void accept();
		void Close();
	}

	public class Certificate
	{
	}

	public class Logger
	{
		public virtual bool enable_warn() { return true; }
		public virtual void warn(string message) { Console.Error.WriteLine(message); }
	}

	public class RSA_WITH_3DES_EDE_CBC_SHA_Fields { public readonly static int value_Renamed = 0x000A; }
	public class RSA_WITH_AES_128_CBC_SHA_Fields { public readonly static int value_Renamed = 0x002F; }
	public class RSA_WITH_AES_256_CBC_SHA_Fields { public readonly static int value_Renamed = 0x0035; }
	public class RSA_WITH_AES_128_GCM_SHA256_Fields { public readonly static int value_Renamed = 0x009C; }
}

namespace BusinessObjects.ThirdParty.BELRALIN.FSSL.FSSL
{
	public class FSSL
	{
		public static int[] ADH_ciphers = { RSA_WITH_3DES_EDE_CBC_SHA_Fields.value_Renamed };
	}
}

namespace BusinessObjects.ThirdParty.OMG.CORBA
{
	public class INITIALIZE : Exception { }
	public class NO_RESOURCES : Exception { }
	public class COMM_FAILURE : Exception { }
}
