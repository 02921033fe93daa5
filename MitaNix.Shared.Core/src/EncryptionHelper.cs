using System;
using System.Security.Cryptography;
using System.Text;
using System.IO;


namespace MitaNix.Shared.Core
{
    public class EncryptionHelper
    {
        // This is the way you indicate that database does not get updated with a change to the password!
        // -> Don't change it to anything else!
        public const string PASSWORD_PLACEHOLDER = @"!AB0gu5Pa55wurd--";


        /// <summary>
        /// provides the 4 symmProvSelect
        /// </summary>
        public enum SymmProvEnum
        {
            Rijndael,
            RC2,
            TripleDES,
            DES
        };

        private SymmetricAlgorithm mobjCryptoService;

        /// <summary>
        /// Key for encrypting and decrypting - can be anything
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// Vector for encrypting and decrypting - can be anything
        /// </summary>
        public string Vector { get; set; }

        /// <summary>
        /// Constructor without any parameter
        /// The symmProviderSelected is set to Rijndael as a default
        /// </summary>
        public EncryptionHelper()
            : this(SymmProvEnum.Rijndael, string.Empty, string.Empty)
        { }

        /// <summary>
        /// Constructor with a key and initialization vector
        /// The symmProviderSelected is set to Rijndael as a default
        /// </summary>
        /// <param name="key">Key for encryption or decryption</param>
        /// <param name="vector">Initialization vector</param>
        public EncryptionHelper(string key, string vector)
            : this(SymmProvEnum.Rijndael, key, vector)
        { }

        /// <summary>
        /// Constructor with a specified SymmProvEnum and an empty key and initialization vector
        /// </summary>
        public EncryptionHelper(SymmProvEnum netSelected)
            : this(netSelected, string.Empty, string.Empty)
        { }

        /// <summary>
        /// Constructor with a specified SymmProvEnum, key , and initialization vector
        /// </summary>
        /// <param name="netSelected">The SymmProvEnum selected</param>
        /// <param name="key">Key for encryption or decryption</param>
        /// <param name="vector">Initialization vector</param>
        public EncryptionHelper(SymmProvEnum netSelected, string key, string vector)
        {
            switch (netSelected)
            {
                case SymmProvEnum.DES:
                    mobjCryptoService = new DESCryptoServiceProvider();
                    break;
                case SymmProvEnum.RC2:
                    mobjCryptoService = new RC2CryptoServiceProvider();
                    break;
                case SymmProvEnum.Rijndael:
                    mobjCryptoService = new RijndaelManaged();
                    break;
                case SymmProvEnum.TripleDES:
                    mobjCryptoService = new TripleDESCryptoServiceProvider();
                    break;
            }

            Key = key;
            Vector = vector;
        }

        /// <summary>
        /// DO NOT use this option. Do not use this to encrypt/decrypt passwords!
        ///
        /// Constructor that takes a custom SymmetricAlgorithm
        /// </summary>
        /// <param name="serviceProvider">A SymmetricAlgorithm type</param>
        public EncryptionHelper(System.Security.Cryptography.SymmetricAlgorithm serviceProvider)
        {
            mobjCryptoService = serviceProvider;
            Vector = string.Empty;
        }

        /// <summary>
        /// The option to encrypt text
        /// </summary>
        /// <param name="source">source text to be encrypted</param>
        /// <returns>encrypted text</returns>
        public string Encrypt(string source)
        {
            if (source == null || Key == null || source.Length == 0 || Key.Length == 0)
            {
                return string.Empty;
            }
            //Turn input into byte array for encryption
            byte[] bytIn = System.Text.Encoding.UTF8.GetBytes(source);
            MemoryStream msOut = new MemoryStream();
            //Assign our key from crypto service to the encrypting key field ascii encoded

            mobjCryptoService.Key = this.GetLegalKey(Key);
            mobjCryptoService.IV = this.GetLegalIV(Vector, mobjCryptoService.IV.Length);

            //Create a symmetric encryptor from our key
            ICryptoTransform encryptor = mobjCryptoService.CreateEncryptor();
            //Open up a stream for the purpose of encrypting
            CryptoStream csStream = new CryptoStream(msOut, encryptor, CryptoStreamMode.Write);
            //Write to this stream (performing the encryption) the input

            csStream.Write(bytIn, 0, bytIn.Length);

            csStream.FlushFinalBlock();

            byte[] buffer = msOut.ToArray();

            //Turn the encrypted stream back into a string (we use Convert because this text can contain any character)
            return Convert.ToBase64String(buffer);
        }
        public string DecryptToHashBase64(string source)
        {
            return Convert.ToBase64String(new MD5CryptoServiceProvider().ComputeHash(Encoding.UTF8.GetBytes(Decrypt(source))));
        }
        public string DecryptToHash(string source)
        {
            return Encoding.GetEncoding("iso-8859-1").GetString(new MD5CryptoServiceProvider().ComputeHash(Encoding.UTF8.GetBytes(Decrypt(source))));

        }
        public string Hash(string source)
        {
            return Encoding.GetEncoding("iso-8859-1").GetString(new MD5CryptoServiceProvider().ComputeHash(Encoding.UTF8.GetBytes(source)));
        }
        public string HashBase64(string source)
        {
            return Convert.ToBase64String(new MD5CryptoServiceProvider().ComputeHash(Encoding.UTF8.GetBytes(source)));
        }
        /// <summary>
        /// The option to decrypt text
        /// </summary>
        /// <param name="source">source text to be decrypted</param>
        /// <returns>decrypted text</returns>
        public string Decrypt(string source)
        {
            if (source == null || Key == null || source.Length == 0 || Key.Length == 0)
            {
                return string.Empty;
            }
            // Convert base64-encoded source back to byte[]
            byte[] bytIn = System.Convert.FromBase64String(source);

            // Create a stream for reading out the converted source
            MemoryStream msOut = new MemoryStream(bytIn, 0, bytIn.Length);

            // Assign our key from crypto service to the encrypting key field ascii encoded
            mobjCryptoService.Key = this.GetLegalKey(Key);
            mobjCryptoService.IV = this.GetLegalIV(Vector, mobjCryptoService.IV.Length);

            // Create a symmetric encryptor from our key
            using (ICryptoTransform decryptor = mobjCryptoService.CreateDecryptor())

            // Read bytes from the stream
            using (CryptoStream csStream = new CryptoStream(msOut, decryptor, CryptoStreamMode.Read))

            // Turn the output from the read into a StreamReader, to read out the entire stream as a string
            using (StreamReader srStream = new StreamReader(csStream))
            {
                return srStream.ReadToEnd();
            }
        }

        public string CreateMd5Hash(string input)
        {
            MD5 md5Hash = System.Security.Cryptography.MD5.Create();
            byte[] data = md5Hash.ComputeHash(System.Text.Encoding.Default.GetBytes(input));
            StringBuilder sBuilder = new StringBuilder();
            for (int i = 0; i < data.Length; i++)
            {
                sBuilder.Append(data[i].ToString("x2"));
            }
            // Return the hexadecimal string.
            return sBuilder.ToString();
        }

        //http://msdn.microsoft.com/en-us/library/aa480648.aspx#htprimsc1_1b2
        public string GetDigest(string valueToHash, string salt)
        {
            if (valueToHash.Length > 0)
            {

                string valueToHashEncoded = string.IsNullOrEmpty(Key) ? salt + valueToHash + salt : Encrypt(salt + valueToHash + salt);
                return CreateMd5Hash(valueToHashEncoded);
            }
            else
                return string.Empty;
        }

        private byte[] GetLegalKey(string key)
        {
            if (this.mobjCryptoService.LegalKeySizes.Length > 0)
            {
                int keyLength = this.mobjCryptoService.LegalKeySizes[0].MinSize;

                while (this.Key.Length * 8 > keyLength && (this.mobjCryptoService.LegalKeySizes[0].SkipSize > 0 && keyLength < this.mobjCryptoService.LegalKeySizes[0].MaxSize))
                {
                    keyLength += this.mobjCryptoService.LegalKeySizes[0].SkipSize;
                }

                if (this.Key.Length > keyLength / 8)
                {
                    return System.Text.Encoding.ASCII.GetBytes(this.Key.Substring(0, keyLength / 8));
                }
                else
                {
                    return System.Text.Encoding.ASCII.GetBytes(this.Key.PadRight(keyLength / 8, ' '));
                }
            }
            else
            {
                return System.Text.Encoding.ASCII.GetBytes(this.Key);
            }
        }

        private byte[] GetLegalIV(string vector, int ivLength)
        {
            if (vector.Length > ivLength)
            {
                return System.Text.Encoding.ASCII.GetBytes(vector.Substring(0, ivLength));
            }
            else
            {
                return System.Text.Encoding.ASCII.GetBytes(vector.PadRight(ivLength));
            }
        }
    }
}
