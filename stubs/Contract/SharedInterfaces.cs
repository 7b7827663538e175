// Stand-in for the outside authorization SDK: the contract interfaces that the client library implements.
using System;

namespace PelveTix.Auth.Contract.SharedInterfaces
{
    public interface IAuthContractLogger
    {
        void LogDebug(string message);
        void LogWarning(string message);
        void LogError(string message, Exception exception);
    }

    public interface IAuthContractJsonConverter
    {
        string SerializeObject(object value);
        T DeserializeObject<T>(string json);
    }

    public interface IAuthContractThreading
    {
        void Sleep(int milliseconds);
    }

    public interface IAuthContractAssemblyHandler
    {
        string GetVersion();
    }

    public interface IAuthContractCryptionHandler
    {
        string Encrypt(string value);
    }

    public interface IAuthContractDateTimeProvider
    {
        DateTime UtcNow { get; }
    }

    public interface IAuthContractFileHandler
    {
    }
}
