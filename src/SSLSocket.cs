/*
 * Wraps a Socket together with a native context pointer, and passes endpoint queries and socket
 * options straight to that Socket. Disposal runs through Dispose(bool), so Close is reached only
 * on the disposing path.
 */
using System;
using System.Net;
using System.Net.Sockets;

using BusinessObjects.ThirdParty.BELRALIN.FSSL;

namespace BusinessObjects.ThirdParty.BELRALIN.FSSL.rsa
{
	public partial class SSLSocket : ISSLSocket, IDisposable
	{

	private unsafe SSL_CTX **m_ctx;
	private unsafe SSL_CONN **m_ssl;
	private Socket m_socket;

	/// <summary>
	/// Both the socket and the context pointer are stored as given, with no checks.
	/// </summary>
	public unsafe SSLSocket(Socket socket, SSL_CTX **ctx)
	{
		m_ctx = ctx;
		m_socket = socket;
	}

	public virtual EndPoint RemoteEndPoint {
		get {
			return m_socket.RemoteEndPoint;
		}
	}

	public virtual EndPoint LocalEndPoint {
		get {
			return m_socket.LocalEndPoint;
		}
	}

	public virtual Certificate[] getPeerCertificateChain()
	{
		return null;
	}

	public virtual int getPeerCipher()
	{
		return 0;
	}

	public virtual void SetSocketOption(SocketOptionLevel optionLevel, SocketOptionName optionName, int optionValue)
	{
		m_socket.SetSocketOption(optionLevel, optionName, optionValue);
	}

	private void DisposeManaged()
	{
		Close();
	}

	protected virtual void Dispose(bool disposing)
	{
		if (disposing)
		{
			DisposeManaged();
		}
	}

	public void Dispose()
	{
		this.Dispose(true);
		// Close has already run through DisposeManaged by this point, so finalization is
		// suppressed.
		GC.SuppressFinalize(this);
	}
} }
