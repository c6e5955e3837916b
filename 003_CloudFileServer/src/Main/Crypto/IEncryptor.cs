namespace CloudFileServer.Main.Crypto
{
    interface IEncryptor
    {
        void Encrypt(string sourcePath, string targetPath, string password);
    }
}
