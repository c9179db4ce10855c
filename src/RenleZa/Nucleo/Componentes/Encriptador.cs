using RenleZa.Nucleo.Elementos;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Recursos.Diccionario;

namespace RenleZa.Nucleo.Componentes;

using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Realiza las funciones de encriptación necesarias para la app
/// </summary>
public static class Encriptador
{
    /// <summary>
    /// Método que retorna un encriptador inicializado con la previa inicialización de las claves de encriptación
    /// </summary>
    private static RijndaelManaged ObtenerEncriptador()
    {
        string key = "<ENCRYPTION_KEY>";

        RijndaelManaged encriptador = new RijndaelManaged
        {
            Mode = CipherMode.CBC,
            Padding = PaddingMode.PKCS7,
            KeySize = 128,
            BlockSize = 128
        };

        byte[] originalKeyTextInBytes = Encoding.UTF8.GetBytes(key);
        byte[] objectKeyTextInBytes = new byte[16];
        int lengthOfKeyInBytes = originalKeyTextInBytes.Length;
        if (lengthOfKeyInBytes > objectKeyTextInBytes.Length)
        {
            lengthOfKeyInBytes = objectKeyTextInBytes.Length;
        }
        // The UTF-8 key bytes are truncated or zero-padded to 16. A 20-byte key uses only its
        // first 16 bytes; a 10-byte key ends in 6 zero bytes, so keys that share their first 16
        // bytes are equivalent.
        Array.Copy(originalKeyTextInBytes, objectKeyTextInBytes, lengthOfKeyInBytes);
        encriptador.Key = objectKeyTextInBytes;
        // Decryption only works with the same Key and IV. Changing how either is derived makes
        // every previously stored ciphertext unreadable.
        encriptador.IV = objectKeyTextInBytes;

        return encriptador;
    }
    
    /// <summary>
    /// Sobrecarga del método que retorna un encriptador inicializado con la previa inicialización de las claves de encriptación y con una palabra clave indicada
    /// </summary>
    private static RijndaelManaged ObtenerEncriptador(string key)
    {
        RijndaelManaged encriptador = new RijndaelManaged
        {
            Mode = CipherMode.CBC,
            Padding = PaddingMode.PKCS7,
            KeySize = 128,
            BlockSize = 128
        };

        byte[] originalKeyTextInBytes = Encoding.UTF8.GetBytes(key);
        byte[] objectKeyTextInBytes = new byte[16];
        int lengthOfKeyInBytes = originalKeyTextInBytes.Length;
        if (lengthOfKeyInBytes > objectKeyTextInBytes.Length)
        {
            lengthOfKeyInBytes = objectKeyTextInBytes.Length;
        }
        // Same fitting to 16 bytes as the parameterless overload, applied to the given key.
        Array.Copy(originalKeyTextInBytes, objectKeyTextInBytes, lengthOfKeyInBytes);
        encriptador.Key = objectKeyTextInBytes;
        encriptador.IV = objectKeyTextInBytes;

        return encriptador;
    }

    /// <summary>
    /// Desencripta una cadena de texto y lo retorna mediante el parámetro de salida
    /// </summary>
    /// <param name="textToDecrypt">Texto a desencriptar.</param>
    /// <param name="textDecypted">Variable de salida con el texto desencriptado.</param>
    /// <exception cref="EncriptadorException"></exception>
    public static void Desencriptar(string textToDecrypt, out string textDecypted)
    {
        // Any failure, such as invalid Base64, a wrong key or bad padding, is wrapped as
        // EncriptadorException with the generic message, and the out value is never returned.
        try
        {
            // 0- Pasamos el texto en base64 a bytes
            byte[] encripted = Convert.FromBase64String(textToDecrypt);
        
            // 1- Obtenemos el objeto de encriptación
            ICryptoTransform objencriptador = ObtenerEncriptador().CreateDecryptor();

            // 2 - Realizar el proceso en sí
            byte[] resultArray = objencriptador.TransformFinalBlock(encripted, 0, encripted.Length);

            // This assumes the plaintext was UTF-8, as Encriptar produces it.
            textDecypted = Encoding.UTF8.GetString(resultArray);
        }
        catch (Exception e)
        {
            Log.e("No se ha podido desencriptar la cadena", e);
            throw new EncriptadorException(Traductor.Traducir("general.errorInterno"), e);
        }
    }

    /// <summary>
    /// Encripta una cadena de texto y lo retorna mediante el parámetro de salida
    /// </summary>
    /// <param name="textToEncrypt">Texto a encriptar.</param>
    /// <param name="textEncripted">Variable de salida con el texto encriptado.</param>
    /// <exception cref="EncriptadorException"></exception>
    public static void Encriptar(string textToEncrypt, out string textEncripted)
    {
        try
        {
            // 1- Obtenemos el objeto de encriptación
            ICryptoTransform objencriptador = ObtenerEncriptador().CreateEncryptor();
        
            // 2- Pasamos a bytes el texto
            byte[] textbytes = Encoding.UTF8.GetBytes(textToEncrypt);

            // 3 - Realizar el proceso en sí 
            byte[] resultsArray = objencriptador.TransformFinalBlock(textbytes, 0, textbytes.Length);

            // The output is Base64, which is exactly what Desencriptar expects as input.
            textEncripted = Convert.ToBase64String(resultsArray);
        }
        catch (Exception e)
        {
            Log.e("No se ha podido encriptar la cadena", e);
            throw new EncriptadorException(Traductor.Traducir("general.errorInterno"), e);
        }
    }
    
    /// <summary>
    /// Genera un hash mediante MD5 y compara el resultado hasheado con el dato a comparar.
    /// </summary>
    /// <param name="datos">Datos a comparar.</param>
    /// <param name="hash">Hash a comparar</param>
    /// <returns>True si los datos son los mismos, False en caso contrario</returns>
    public static bool ValidarConMD5(string datos, string hash)
    {

        // This is outside any try, so a null datos throws straight to the caller.
        MD5 md5Hash = MD5.Create();
        byte[] data = Encoding.UTF8.GetBytes(datos);
        // Hash the data.
        byte[] hashBytes = md5Hash.ComputeHash(data);
        // Create a new Stringbuilder to collect the bytes
        // and create a string.
        StringBuilder sBuilder = new StringBuilder();

        // Loop through each byte of the hashed data 
        // and format each one as a hexadecimal string.
        for (int i = 0; i < hashBytes.Length; i++)
        {
            // Adding 0x100 forces three hex digits and Substring(1) drops the leading 1, so every
            // byte gives two digits: 0x0A becomes "10a" and then "0a".
            sBuilder.Append(Convert.ToString((hashBytes[i] & 0xFF) + 0x100, 16).Substring(1));
        }
        
        // The comparison ignores case, so an uppercase hex hash also matches.
        return string.Equals(sBuilder.ToString(), hash, StringComparison.OrdinalIgnoreCase);
    }
}

/// <summary>
/// Excepción que informa les problemes que pot tenir el frontal a la hora d'encriptar i desencriptar amb RijnDael
/// </summary>
public class EncriptadorException : ElneTia
{
    public EncriptadorException() : base() { }
    public EncriptadorException(string message) : base(message) { }
    public EncriptadorException(string message, Exception inner) : base(message, inner) { }
}
