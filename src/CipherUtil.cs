/*
 * Maps integer cipher identifiers to descriptor strings using static tables filled once in the
 * static constructor. It joins arrays of identifiers into one colon-separated descriptor, and
 * tests whether an array holds only identifiers from FSSL.ADH_ciphers.
 */
using System;
using System.Collections;
using System.Text;

using BusinessObjects.ThirdParty.BELRALIN.FSSL;

namespace BusinessObjects.ThirdParty.BELRALIN.FSSL.rsa
{
	public class CipherUtil
	{

	private static IDictionary s_ciphersMap;
	private static IDictionary s_anonCiphersMap;

	static CipherUtil()
	{
		s_anonCiphersMap = new Hashtable();
		s_anonCiphersMap.Add(RSA_WITH_3DES_EDE_CBC_SHA_Fields.value_Renamed, "e3DES");
		// The full table is seeded as a copy of the anonymous table, so the 3DES entry is in both
		// tables.
		s_ciphersMap = new Hashtable(s_anonCiphersMap);
		s_ciphersMap.Add(RSA_WITH_AES_256_CBC_SHA_Fields.value_Renamed, "aRSA:eAES256_CBC:mSHA1");
		s_ciphersMap.Add(RSA_WITH_AES_128_GCM_SHA256_Fields.value_Renamed, "aRSA:eAES128_GCM:mSHA256");
		s_ciphersMap.Add(RSA_WITH_AES_128_CBC_SHA_Fields.value_Renamed, "aRSA:eAES128_CBC:mSHA1");
	}

	public static string cipherToString(int cipher)
	{
		return ((s_ciphersMap.Contains(cipher)) ? s_ciphersMap[cipher] as string : null);
	}

	public static string cipherSeqToString(int[] seq)
	{
	int i;
	StringBuilder sequenceString = new StringBuilder();

		for (i = 0; i < seq.Length; i++)
		{
		string cipherStr = CipherUtil.cipherToString(seq[i]);

			// Unknown identifiers are dropped, so {A, unknown, B} gives "descA:descB". An empty or
			// all-unknown array gives an empty string.
			if (cipherStr != null)
			{
				if (sequenceString.Length > 0)
				{
					sequenceString.Append(":");
				}
				sequenceString.Append(cipherStr);
			}
		}

		return sequenceString.ToString();
	}

	public static bool anonCiphers(int[] seq)
	{
	int[]	theSeq = FSSL.FSSL.ADH_ciphers;
	bool found = false;
	int	seqLen = seq.Length;
	int theSeqLen = theSeq.Length;
	int i;
	int j;

		for(i = 0; i < seqLen; ++i)
		{
		int cipher = seq[i];

			found = false;
			for(j = 0; j < theSeqLen && !found; ++j)
			{
				if (theSeq[j] == cipher)
				{
					found = true;
				}
			}
			if (!found)
			{
				break;
			}
			found = false;
		}

		// i reaches seqLen only if no identifier broke the loop, so an empty array yields true.
		return (i == seqLen);
	}
} }
