/*
 * Exercises RSAFSSLImpl from end to end. A static constructor writes a self-signed RSA certificate
 * and its key as a PKCS#12 PSE into a fresh temporary directory. The handshake helper makes a
 * server context from that PSE and a client context without one, links them over loopback and runs
 * both handshakes on separate tasks. The facts check CipherUtil's names, context refusals,
 * endpoints, socket closing, COMM_FAILURE when no suite is shared, and NO_RESOURCES from a
 * disposed context.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using BusinessObjects.ThirdParty.BELRALIN.FSSL;
using BusinessObjects.ThirdParty.BELRALIN.FSSL.rsa;
using BusinessObjects.ThirdParty.OMG.CORBA;
using Xunit;

public class RSAFSSLImplTests
{
	private class RecordingLogger : Logger
	{
		public string warned;
		public override void warn(string message) { warned = message; }
	}

	/// <summary>
	/// Shared by every test; the PSE is written here once, and contexts name it relative to this
	/// directory.
	/// </summary>
	private static readonly string s_dir = Directory.CreateTempSubdirectory().FullName;
	private readonly RSAFSSLImpl m_impl = new RSAFSSLImpl();

	static RSAFSSLImplTests()
	{
		using RSA key = RSA.Create(2048);
		CertificateRequest request = new CertificateRequest("CN=localhost", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
		using X509Certificate2 cert = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(1));
		File.WriteAllBytes(Path.Combine(s_dir, "pse.p12"), cert.Export(X509ContentType.Pkcs12));
	}

	// Accepts on a server context with the PSE and connects on a client context without one.
	private (Task<ISSLSocket> accepted, Task<ISSLSocket> connected, Socket serverSide, Socket clientSide) handshake(int[] serverCiphers, int[] clientCiphers)
	{
		ContextData server = m_impl.createContextData(1, serverCiphers, "pse.p12", s_dir, new Logger());
		ContextData client = m_impl.createAnonContextData(2, clientCiphers, null, s_dir, new Logger());
		using Socket listener = new Socket(SocketType.Stream, ProtocolType.Tcp);
		listener.Bind(new IPEndPoint(IPAddress.Loopback, 0));
		listener.Listen(1);
		Socket clientSide = new Socket(SocketType.Stream, ProtocolType.Tcp);
		clientSide.Connect(listener.LocalEndPoint);
		// Accept can run on the test thread because the client's connection is already queued;
		// only the handshakes go to tasks, since each one blocks until its peer answers.
		Socket serverSide = listener.Accept();
		Task<ISSLSocket> accepted = Task.Run(() => server.accept(serverSide));
		Task<ISSLSocket> connected = Task.Run(() => client.connect(clientSide));
		// Waits at most 30 seconds for both sides and returns the tasks in whatever state they
		// reached, so a test reads a success through Result or a failure through Exception.
		Task.WaitAny(Task.WhenAll(accepted, connected), Task.Delay(30000));
		return (accepted, connected, serverSide, clientSide);
	}

	[Fact]
	public void cipherUtilMapsCodesAndTellsAnonymousLists()
	{
		Assert.Equal("e3DES", CipherUtil.cipherToString(10));
		Assert.Equal("aRSA:eAES128_GCM:mSHA256", CipherUtil.cipherToString(156));
		Assert.Null(CipherUtil.cipherToString(1234));
		// The unknown code 1234 is dropped from the joined names rather than failing the call.
		Assert.Equal("aRSA:eAES128_CBC:mSHA1:aRSA:eAES256_CBC:mSHA1", CipherUtil.cipherSeqToString(new[] { 47, 1234, 53 }));
		Assert.True(CipherUtil.anonCiphers(new[] { 10 }));
		// The empty list counts as anonymous, but adding 47 to code 10 makes the list not
		// anonymous.
		Assert.True(CipherUtil.anonCiphers(new int[0]));
		Assert.False(CipherUtil.anonCiphers(new[] { 10, 47 }));
	}

	[Fact]
	public void contextsAreMadeOrRefused()
	{
		Assert.Equal(7, m_impl.createContextData(7, new[] { 47 }, null, s_dir, new Logger()).id());
		// A null cipher list is refused with INITIALIZE even though the PSE path is null.
		Assert.Throws<INITIALIZE>(() => m_impl.createContextData(1, null, null, s_dir, new Logger()));
		RecordingLogger logger = new RecordingLogger();
		Assert.Throws<INITIALIZE>(() => m_impl.createContextData(1, new[] { 47 }, "missing.p12", s_dir, logger));
		// A PSE file missing from s_dir also gives INITIALIZE, after a warning to the context's
		// own logger.
		Assert.Equal("Can't initialize RSA context", logger.warned);
	}

	[Fact]
	public void handshakeGivesSocketsWithTheirEndpointsAndDisposeClosesThem()
	{
		// The server offers 53 and 156 and the client only 156, so 156 is the one suite both can
		// agree on.
		var run = handshake(new[] { 53, 156 }, new[] { 156 });
		using ISSLSocket accepted = run.accepted.Result, connected = run.connected.Result;
		Assert.Equal(run.serverSide.LocalEndPoint, accepted.LocalEndPoint);
		Assert.Equal(run.clientSide.RemoteEndPoint, connected.RemoteEndPoint);
		// Disposing the connected ISSLSocket closes the client's underlying socket, so reading
		// Available then throws ObjectDisposedException.
		connected.Dispose();
		Assert.Throws<ObjectDisposedException>(() => run.clientSide.Available);
	}

	[Fact]
	public void anonymousListHandshakes()
	{
		var run = handshake(new[] { 10 }, new[] { 10 });
		Assert.True(run.accepted.IsCompletedSuccessfully && run.connected.IsCompletedSuccessfully);
	}

	[Fact]
	public void noSharedSuiteFailsWithCommFailureAndClosesTheSocket()
	{
		// The lists 47 and 53 share no suite, so both handshakes fail: each task faults with
		// COMM_FAILURE, and the server's socket ends up closed.
		var run = handshake(new[] { 47 }, new[] { 53 });
		Assert.IsType<COMM_FAILURE>(run.accepted.Exception.InnerException);
		Assert.IsType<COMM_FAILURE>(run.connected.Exception.InnerException);
		Assert.Throws<ObjectDisposedException>(() => run.serverSide.Available);
	}

	[Fact]
	public void disposedContextIsDestroyedAndRefusesSockets()
	{
		RSAContextData ctx = (RSAContextData)m_impl.createContextData(1, new[] { 47 }, null, s_dir, new Logger());
		ctx.Dispose();
		Assert.True(ctx.destroyed());
		// Both calls throw NO_RESOURCES even with a null socket.
		Assert.Throws<NO_RESOURCES>(() => ctx.connect(null));
		Assert.Throws<NO_RESOURCES>(() => ctx.accept(null));
	}
}
