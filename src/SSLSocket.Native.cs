using BusinessObjects.ThirdParty.OMG.CORBA;

namespace BusinessObjects.ThirdParty.BELRALIN.FSSL.rsa
{
	public partial class SSLSocket
	{

	/// <summary>
	/// connect and accept run the client's and the server's handshake on the socket; on failure
	/// they close and throw COMM_FAILURE.
	/// </summary>
	public unsafe virtual void connect()
	{
		m_ssl = CCL.SSL_new(m_ctx, m_socket);
		established(CCL.SSL_connect(m_ssl));
	}

	public unsafe virtual void accept()
	{
		m_ssl = CCL.SSL_new(m_ctx, m_socket);
		established(CCL.SSL_accept(m_ssl));
	}

	private void established(int result)
	{
		if (result <= 0)
		{
			Close();
			throw new COMM_FAILURE();
		}
	}

	public unsafe virtual void Close()
	{
		if (m_ssl != null)
		{
			CCL.SSL_free(m_ssl);
			m_ssl = null;
		}
		m_socket.Close();
	}
} }
