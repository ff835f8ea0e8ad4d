/*
 * Encrypts a string into hex text stored in a file and decrypts it back, using a key and a vector
 * cut from a SHA-256 hash. DeriveKeys must run before SaveToFile or LoadFromFile, because Encrypt
 * and Decrypt both read the hex strings it sets. In both directions the hex ciphertext passes
 * through m_sCoupleHash. Each plaintext carries a fixed eight-character marker that Decrypt checks
 * for and strips.
 */
using System;
using S = System.Security.Cryptography;

public sealed class EncryptedFileStore
{
    /// <summary>
    /// Encrypt and Decrypt both seek to this position before processing, so the two directions
    /// start at the same stream offset.
    /// </summary>
    const int COUTESY = 12973;

    S.SHA256               m_pSha256;
    string                 m_sSecretFile;
    string                 m_sCoupleHash;
    string                 m_sKeys;
    string                 m_sVector;
    
    public EncryptedFileStore ()
    {
        m_sSecretFile = string.Empty;
        m_sCoupleHash = string.Empty;
        m_sKeys       = string.Empty;
        m_sVector     = string.Empty;
    }

    byte[] ConvertToByteArray(string sString)
    {// Converting string to byte[].
        
        // Two bytes per char: BlockCopy copies the char array's memory as is, so each UTF-16 code
        // unit lands in the machine's byte order.
        byte[] bytes = new byte[sString.Length * 2];
        Buffer. BlockCopy (sString.ToCharArray(), 0, bytes, 0, bytes.Length);

        return bytes;
    }

    public void DeriveKeys(string sKeyPin, string sBsMac)
    {// Set the two keys hash functions.
        if (m_pSha256 == null)
            m_pSha256 = new S.SHA256Managed();

        // Substring throws unless the PIN has at least one char and the second string has at least
        // two, since the first char and the first two chars are dropped.
        byte[] bytes = ConvertToByteArray(sKeyPin.Substring(1) + sBsMac.Substring(2) + "ju47SDS753");

        byte[] hash = m_pSha256.ComputeHash(bytes);

        string sHash = ByteConverter.DumpHexString(hash);

        // The first 32 hex chars become the key and the next 32 the vector, so the hex dump must
        // be at least 64 chars long.
        m_sKeys   = sHash.Substring(0,32);
        m_sVector = sHash.Substring(32,32);
    }

    void Encrypt(string sValue)
    {// Coding.

        byte[] aKeys   = ByteConverter.AsciiHexToBytes(m_sKeys);
        byte[] aVector = ByteConverter.AsciiHexToBytes(m_sVector);
        byte[] aReturn = null;

        AesCtrCipher aes = new AesCtrCipher();
        aes.SetKey(aKeys);
        aes.SetKeyB(aVector);

        aes.SeekStreamB(COUTESY);

        byte[] data1 = ByteConverter.AsciiToBytes("12345678" + sValue);

        int CypheringLength = aes.ProcessB(data1, data1.Length, out aReturn);

        m_sCoupleHash = ByteConverter.BytesToAsciiHex(aReturn, aReturn.Length, StringTable.Get(-348941936));
        
        Logger.AddMessage("DATA TO CYPHERING SIZE:" + CypheringLength.ToString() + StringTable.Get(-348945807));

        aes.EndB();
    }

    string Decrypt()
    {// Uncoding.

      if (m_sCoupleHash.Length==0) return string.Empty;

      byte[] aKeys   = ByteConverter.AsciiHexToBytes(m_sKeys);
      byte[] aVector = ByteConverter.AsciiHexToBytes(m_sVector);
      byte[] aReturn = null;
      string sReturn = string.Empty;

      AesCtrCipher aes = new AesCtrCipher();
      aes.SetKey(aKeys);
      aes.SetKeyA(aVector);

      aes.SeekStreamA(COUTESY);

      byte[] data1 = ByteConverter.AsciiHexToBytes(m_sCoupleHash);

      aes.ProcessA(data1, data1.Length, out aReturn);
      
      sReturn = ByteConverter.BytesToAscii(aReturn);

      aes.EndA();

      // A result that is exactly the marker, or that does not start with it, counts as failure and
      // gives an empty string.
      if ( (sReturn.Length > 8) &&
           (sReturn.IndexOf("12345678") == 0) )
      {
          sReturn = sReturn.Substring(8);
          return sReturn;
      }
      else
      {
          sReturn = string.Empty;
          return string.Empty;
      }
    }

    public bool SaveToFile(string sFile, string sValue)
    {
        if (sValue.Length == 0) return false;
        
        Encrypt(sValue);

        System.IO.File.WriteAllText(sFile, m_sCoupleHash);

        return true;
    }

    public string LoadFromFile(string sFile)
    {
        // A missing file gives the same empty result as a failed marker check.
        bool bExiste = System.IO.File.Exists(sFile);

        if (bExiste)
        {
            m_sCoupleHash = System.IO.File.ReadAllText(sFile);

            return Decrypt();
        }
        else
        {
            return string.Empty;  
        }
    }
}
