// Stand-in for the native CCL SSL library, which is not to be had: GCHandles on managed
// objects stand for its pointers, and the TLS work (TLS 1.2 only) is handed on to
// BouncyCastle's TLS. A PSE is a PKCS#12 file with an empty password.
using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Tls;
using Org.BouncyCastle.Tls.Crypto.Impl.BC;

public struct CCLCryptFactory { }
public struct SSL_CTX { }
public struct SSL_CONN { }
public struct BIO_CONN { }

public static unsafe class CCL
{
	// The host's data handed to the library's initialisation; unused here.
	public static int jd;

	private static readonly IntPtr s_factory = GCHandle.ToIntPtr(GCHandle.Alloc(new BcTlsCrypto(new SecureRandom())));

	private class Context
	{
		public BcTlsCrypto crypto;
		public int[] ciphers;
		public Certificate chain;
		public AsymmetricKeyParameter key;
	}

	private class Connection
	{
		public Context ctx;
		public Socket socket;
		public TlsProtocol protocol;
	}

	// The host gets no peer chain to check, so the client takes any server certificate.
	private class Client : DefaultTlsClient, TlsAuthentication
	{
		private readonly Context m_ctx;

		public Client(Context ctx) : base(ctx.crypto) { m_ctx = ctx; }
		protected override int[] GetSupportedCipherSuites() { return m_ctx.ciphers; }
		protected override ProtocolVersion[] GetSupportedVersions() { return ProtocolVersion.TLSv12.Only(); }
		public override TlsAuthentication GetAuthentication() { return this; }
		public void NotifyServerCertificate(TlsServerCertificate serverCertificate) { }
		public TlsCredentials GetClientCredentials(CertificateRequest certificateRequest) { return null; }
	}

	private class Server : DefaultTlsServer
	{
		private readonly Context m_ctx;

		public Server(Context ctx) : base(ctx.crypto) { m_ctx = ctx; }
		protected override int[] GetSupportedCipherSuites() { return m_ctx.ciphers; }
		protected override ProtocolVersion[] GetSupportedVersions() { return ProtocolVersion.TLSv12.Only(); }
		protected override TlsCredentialedDecryptor GetRsaEncryptionCredentials()
		{
			return new BcDefaultTlsCredentialedDecryptor(m_ctx.crypto, m_ctx.chain, m_ctx.key);
		}
	}

	private static void* handle(object target)
	{
		return GCHandle.ToIntPtr(GCHandle.Alloc(target)).ToPointer();
	}

	private static T target<T>(void* handle)
	{
		return (T)GCHandle.FromIntPtr(new IntPtr(handle)).Target;
	}

	public static CCLCryptFactory* FSSL_initialise_CCL(int jd)
	{
		return (CCLCryptFactory*)s_factory.ToPointer();
	}

	// A null pse_path gives no certificate (a client); a relative one is taken from CCLsecurdir.
	public static SSL_CTX** SSL_CTX_new(CCLCryptFactory* factory, int[] ciphers, sbyte* pse_path, sbyte* CCLsecurdir)
	{
		Context ctx = new Context { crypto = target<BcTlsCrypto>(factory), ciphers = ciphers };
		if (pse_path != null)
		{
			try
			{
				using (FileStream pse = File.OpenRead(Path.Combine(new string(CCLsecurdir), new string(pse_path))))
				{
					Pkcs12Store store = new Pkcs12StoreBuilder().Build();
					store.Load(pse, new char[0]);
					string alias = store.Aliases.First(store.IsKeyEntry);
					ctx.key = store.GetKey(alias).Key;
					ctx.chain = new Certificate(store.GetCertificateChain(alias)
						.Select(entry => ctx.crypto.CreateCertificate(entry.Certificate.GetEncoded())).ToArray());
				}
			}
			catch (Exception)
			{
				return null;
			}
		}
		return (SSL_CTX**)handle(ctx);
	}

	public static void SSL_CTX_free(SSL_CTX** ctx)
	{
		GCHandle.FromIntPtr(new IntPtr(ctx)).Free();
	}

	public static SSL_CONN** SSL_new(SSL_CTX** ctx, Socket socket)
	{
		return (SSL_CONN**)handle(new Connection { ctx = target<Context>(ctx), socket = socket });
	}

	public static int SSL_connect(SSL_CONN** ssl)
	{
		Connection conn = target<Connection>(ssl);
		TlsClientProtocol protocol = new TlsClientProtocol(new NetworkStream(conn.socket));
		conn.protocol = protocol;
		return handshake(() => protocol.Connect(new Client(conn.ctx)));
	}

	public static int SSL_accept(SSL_CONN** ssl)
	{
		Connection conn = target<Connection>(ssl);
		TlsServerProtocol protocol = new TlsServerProtocol(new NetworkStream(conn.socket));
		conn.protocol = protocol;
		return handshake(() => protocol.Accept(new Server(conn.ctx)));
	}

	// 1 when the handshake succeeds, 0 when it fails.
	private static int handshake(Action run)
	{
		try
		{
			run();
			return 1;
		}
		catch (Exception)
		{
			return 0;
		}
	}

	// Closes the TLS connection and frees it; the socket stays open.
	public static void SSL_free(SSL_CONN** ssl)
	{
		target<Connection>(ssl).protocol?.Close();
		GCHandle.FromIntPtr(new IntPtr(ssl)).Free();
	}
}
