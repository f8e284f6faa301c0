// Stand-in for the maker's encryption library, which no package registry serves. The program's
// hidden strings stay hidden: this class decodes nothing and says so.
using System;

namespace CPHRE.RijndaelEncryption
{
    public class RijndaelEncryptionClass
    {
        public string DecryptASCIIString(string encrypted)
        {
            throw new NotSupportedException("Decryption is not available: this build has only a stand-in for the encryption library.");
        }
    }
}
