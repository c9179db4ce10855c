/*
 * Encrypts and decrypts strings with AES in CBC mode with PKCS7 padding, exchanging ciphertext as
 * Base64, and checks data against an MD5 hex digest. Encriptar and Desencriptar both build their
 * cipher from the built-in key through the parameterless ObtenerEncriptador, so text from one is
 * readable only by the other. The key string's UTF-8 bytes are cut or zero-padded to 16 bytes and
 * used as both key and IV, so the same plaintext always yields the same ciphertext. Failures to
 * encrypt or decrypt are logged and rethrown as EncriptadorException.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using Renrotix.Nucleo.Utilidades;
using Renrotix.Nucleo.Elementos;
using Renrotix.Recursos.Diccionario;

namespace Renrotix.Nucleo.Componentes
{
    public static class Encriptador
    {
        #region FILE ENCRYPTOR & DECRYPTOR
        /// <summary>
        /// Changing this key leaves every string encrypted earlier undecryptable.
        /// </summary>
        private static RijndaelManaged ObtenerEncriptador()
        {
            //Clave fija de encriptación. No tocar.
            var key = "CLAVE_ENCRIPTACION_PLACEHOLDER";

            RijndaelManaged AES = new RijndaelManaged();
            AES.Mode = CipherMode.CBC;
            AES.Padding = PaddingMode.PKCS7;
            AES.KeySize = 128;
            AES.BlockSize = 128;

            byte[] KeyBytes = UTF8Encoding.UTF8.GetBytes(key);
            byte[] IVBytes = new byte[16];// Necesito 16 bytes exactos


            // Key bytes beyond 16 are dropped, and a shorter key leaves the rest zero, e.g. a
            // 10-byte key gives 10 key bytes followed by 6 zeros.
            int tam = KeyBytes.Length;
            if (tam > IVBytes.Length)
            {
                tam = IVBytes.Length;
            }

            Array.Copy(KeyBytes, IVBytes, tam);

            // The same 16-byte array serves as both key and IV, matching the 128-bit KeySize and
            // BlockSize set above.
            AES.Key = IVBytes;
            AES.IV = IVBytes;

            return AES;
        }

        /// <summary>
        /// Same construction as the overload above, but with the caller's key instead of the
        /// built-in one.
        /// </summary>
        private static RijndaelManaged ObtenerEncriptador(string key)
        {
            RijndaelManaged AES = new RijndaelManaged();
            AES.Mode = CipherMode.CBC;
            AES.Padding = PaddingMode.PKCS7;
            AES.KeySize = 128;
            AES.BlockSize = 128;

            byte[] KeyBytes = UTF8Encoding.UTF8.GetBytes(key);
            byte[] IVBytes = new byte[16];// Necesito 16 bytes exactos


            int tam = KeyBytes.Length;
            if (tam > IVBytes.Length)
            {
                tam = IVBytes.Length;
            }

            Array.Copy(KeyBytes, IVBytes, tam);

            AES.Key = IVBytes;
            AES.IV = IVBytes;

            return AES;
        }



        public static void Desencriptar(string textToDecrypt, out string textDecypted)
        {
            try
            {
                var AES = ObtenerEncriptador();
                // Input must be Base64 of a whole number of 16-byte blocks; bad Base64, a
                // different key or bad padding all end in the catch below.
                byte[] AEScrypt = Convert.FromBase64String(textToDecrypt);

                byte[] res = AES.CreateDecryptor().TransformFinalBlock(AEScrypt, 0, AEScrypt.Length);

                textDecypted = Encoding.UTF8.GetString(res);
            }
            catch (Exception e)
            {
                Log.e("No se ha podido desencriptar la cadena", e);
                throw new EncriptadorException(Traductor.Traducir("general.errorInterno"), e);
            }
        }

        public static void Encriptar(string textToEncrypt, out string textEncripted)
        {
            try
            {
                var AES = ObtenerEncriptador();
                var encrypted = AES.CreateEncryptor();
                var msgByte = UTF8Encoding.UTF8.GetBytes(textToEncrypt);

                // TransformFinalBlock processes the whole message at once, so e.g. 5 bytes of
                // UTF-8 pad to one 16-byte block, which Base64 turns into 24 characters.
                textEncripted = Convert.ToBase64String(encrypted.TransformFinalBlock(msgByte, 0, msgByte.Length));
            }
            catch (Exception e)
            {
                Log.e("No se ha podido encriptar la cadena", e);
                throw new EncriptadorException(Traductor.Traducir("general.errorInterno"), e);
            }
        }
        #endregion

        /// <summary>
        /// Compares the MD5 of the UTF-8 bytes of datos with hash, ignoring case and surrounding
        /// whitespace in hash; a null hash returns false.
        /// </summary>
        public static bool ValidarConMD5(string datos, string hash)
        {
            MD5 md5 = MD5.Create();
            byte[] buffer_md5 = Encoding.UTF8.GetBytes(datos);
            byte[] hash_md5 = md5.ComputeHash(buffer_md5);
            StringBuilder cadena = new StringBuilder();
            for (int i = 0; i < hash_md5.Length; i++)
            {
                // Adding 0x100 forces three hex digits and Substring(1) drops the leading 1,
                // giving each byte as two lowercase digits, e.g. 0x0A becomes 10a and then 0a.
                cadena.Append(Convert.ToString((hash_md5[i] & 0xff) + 0x100, 16).Substring(1));
            }
            return string.Equals(cadena.ToString(), hash?.Trim(), StringComparison.OrdinalIgnoreCase);
        }
    }
}
