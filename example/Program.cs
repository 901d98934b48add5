// Does the host's part: a server context with the PSE and a client context without one
// handshake over loopback.
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using BusinessObjects.ThirdParty.BELRALIN.FSSL;
using BusinessObjects.ThirdParty.BELRALIN.FSSL.rsa;
using BusinessObjects.ThirdParty.OMG.CORBA;

// A PSE path must come first, followed by at least one integer cipher-suite code; otherwise the
// usage is printed and the exit code is 2.
if (args.Length < 2 || !args.Skip(1).All(code => int.TryParse(code, out _)))
{
	Console.Error.WriteLine("usage: example PSE CODE...");
	return 2;
}
int[] ciphers = args.Skip(1).Select(int.Parse).ToArray();
// This decides once, for the whole list, whether both contexts come from createAnonContextData or
// from createContextData.
bool anon = CipherUtil.anonCiphers(ciphers);
Console.WriteLine($"ciphers: {CipherUtil.cipherSeqToString(ciphers)} anonymous: {anon}");
FSSLImpl impl = new RSAFSSLImpl();
Func<int, string, ContextData> create = (id, pse) => anon
	? impl.createAnonContextData(id, ciphers, pse, Environment.CurrentDirectory, new Logger())
	: impl.createContextData(id, ciphers, pse, Environment.CurrentDirectory, new Logger());
try
{
	// The server gets the PSE from args[0], with the current directory as the security directory;
	// the client gets a null PSE path and so carries no certificate.
	ContextData server = create(1, args[0]), client = create(2, null);
	using Socket listener = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
	// Port 0 lets the system pick a free loopback port, which Connect reads back through
	// LocalEndPoint.
	listener.Bind(new IPEndPoint(IPAddress.Loopback, 0));
	listener.Listen(1);
	Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
	socket.Connect(listener.LocalEndPoint);
	// Each handshake waits for the other side's messages, so the server and client must run on
	// separate tasks rather than one after the other.
	Task<ISSLSocket> accepted = Task.Run(() => server.accept(listener.Accept()));
	// GetResult rethrows the task's own exception rather than an AggregateException, so the filter
	// below can still match COMM_FAILURE; the array holds the server link first.
	ISSLSocket[] links = Task.WhenAll(accepted, Task.Run(() => client.connect(socket))).GetAwaiter().GetResult();
	foreach (ISSLSocket link in links)
	{
		Console.WriteLine($"local {link.LocalEndPoint} remote {link.RemoteEndPoint}");
		link.Dispose();
	}
	((IDisposable)server).Dispose();
	((IDisposable)client).Dispose();
	Console.WriteLine($"destroyed: {server.destroyed()} {client.destroyed()}");
	return 0;
}
catch (Exception e) when (e is INITIALIZE || e is COMM_FAILURE)
{
	// Only INITIALIZE and COMM_FAILURE are caught; they print the type name and exit with 1, and
	// any other exception propagates.
	Console.Error.WriteLine(e.GetType().Name);
	return 1;
}
