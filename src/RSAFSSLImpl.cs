/*
 * Creates RSA-backed context objects for the FSSL layer and obtains a library context when
 * constructed.
 */
using System;
using BusinessObjects.ThirdParty.BELRALIN.FSSL;
namespace BusinessObjects.ThirdParty.BELRALIN.FSSL.rsa
{
	/// <summary> This is an implementation of FSSL for RSA BSAFE version 3.7
	/// </summary>
	
	public class RSAFSSLImpl:FSSLImpl
	{
		public virtual ContextData createContextData(int id, int[] ciphers, string pse_path_arg, string CCLsecurdir_arg, Logger logger)
		{
			// The RSAContextData constructor throws INITIALIZE when ciphers is null or endpoint
			// creation fails.
			return new RSAContextData(id, ciphers, pse_path_arg, CCLsecurdir_arg, logger);
		}
		
		public virtual ContextData createAnonContextData(int id, int[] ciphers, string pse_path_arg, string CCLsecurdir_arg, Logger logger)
		{
			// Builds the same RSAContextData as createContextData.
			return new RSAContextData(id, ciphers, pse_path_arg, CCLsecurdir_arg, logger);
		}

        unsafe public RSAFSSLImpl()
		{
			CCLCryptFactory* library_ptr = CCL.FSSL_initialise_CCL(CCL.jd);
			lib_ctx = library_ptr;

			// On failure it only prints a message, leaving lib_ctx null.
			if (library_ptr == null)
			{
				System.Console.WriteLine("Unable to create library context");
			}
		}
		
		private unsafe void * lib_ctx;
	}
}
