namespace BusinessObjects.ThirdParty.BELRALIN.FSSL.rsa
{
	/// <summary> The half of RSAContextData that calls the native CCL library
	/// </summary>
	public partial class RSAContextData
	{
		private unsafe CCLCryptFactory* m_factory;
		
		~RSAContextData()
		{
			Dispose(false);
		}
		
		private unsafe void GetCCLSymbols()
		{
			m_factory = CCL.FSSL_initialise_CCL(CCL.jd);
		}
		
		/// <summary> Makes the native context into ctx_; a negative result when the library refuses.
		/// </summary>
		private unsafe int CreateSSLEndPoint(int[] ciphers, sbyte* pse_path, sbyte* CCLsecurdir)
		{
			ctx_ = CCL.SSL_CTX_new(m_factory, ciphers, pse_path, CCLsecurdir);
			return (ctx_ == null) ? -1 : 0;
		}
		
		protected unsafe virtual void Dispose(bool disposing)
		{
			System.Threading.Monitor.Enter(this); // synchronized(this)
			try
			{
				if (ctx_ != null)
				{
					CCL.SSL_CTX_free(ctx_);
					ctx_ = null;
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(this);
			}
		}
	}
}
