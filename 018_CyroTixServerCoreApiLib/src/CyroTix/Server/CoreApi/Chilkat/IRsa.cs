/*
 * Declares an RSA abstraction and the private and public key objects it imports and exports. The
 * key objects load PEM text and export XML or PEM. IRsa takes keys as XML strings, as key objects,
 * or by generating them with GenerateKey. Padding, encoding mode and byte order are instance
 * properties, not call arguments. The ENC methods take and return strings, while the other methods
 * use byte arrays.
 */
using System;

namespace CyroTix.Server.CoreApi.Chilkat
{
    public interface IPrivateKey
    {
        bool LoadPem(string str);
        string GetXml();
        string GetRsaPem();
    }

    public interface IPublicKey
    {
        bool LoadOpenSslPem(string str);
        string GetXml();
        string GetOpenSslPem();
    }

    public interface IRsa
    {
        Boolean OaepPadding { get; set; }
        string EncodingMode { get; set; }
        Boolean LittleEndian { get; set; }
        Boolean ImportPublicKey(string xml);
        Boolean ImportPrivateKey(string xml);
        string DecryptString(Byte[] data, Boolean bUsePrivateKey);
        Byte[] EncryptString(string str, Boolean bUsePrivateKey);
        string EncryptStringENC(string str, Boolean bUsePrivateKey);
        string DecryptStringENC(string str, Boolean bUsePrivateKey);
        Byte[] EncryptBytes(Byte[] data, Boolean bUsePrivateKey);
        Byte[] DecryptBytes(Byte[] data, Boolean bUsePrivateKey);
        Boolean ImportPrivateKeyObj(IPrivateKey key);
        Boolean ImportPublicKeyObj(IPublicKey key);
        Boolean GenerateKey(int numBits);
        IPublicKey ExportPublicKeyObj();
        IPrivateKey ExportPrivateKeyObj();
    }
}
