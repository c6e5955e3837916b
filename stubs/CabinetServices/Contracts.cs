// Part of the stand-in for the sign-in services: the service contracts it serves.
using System;
using System.ServiceModel;
using CloudFileServer.CabinetAuthServiceWeb;

namespace CabinetServices
{
    // Server side of the program's service references (003 src/*ServiceWeb/I*Service.cs): only the
    // operations the program calls, with the same actions and namespaces.

    [ServiceContract(Namespace = "")]
    public interface ICabinetAuthService
    {
        [OperationContract(Action = "urn:ICabinetAuthService/LoginUser", ReplyAction = "urn:ICabinetAuthService/LoginUserResponse")]
        LoginInfoUser LoginUser(string companyCode, string userId, string password, string[] macAddresses, bool isSso, string computerDomainName);

        [OperationContract(Action = "urn:ICabinetAuthService/LockAccount", ReplyAction = "urn:ICabinetAuthService/LockAccountResponse")]
        bool LockAccount(string companyCode, string userId);

        [OperationContract(Action = "urn:ICabinetAuthService/LoginBackup", ReplyAction = "urn:ICabinetAuthService/LoginBackupResponse")]
        LoginInfoBackup LoginBackup(string companyCode, string userId, string password, string[] macAddresses, bool isSso, string computerDomainName);
    }

    [ServiceContract(Namespace = "")]
    public interface ICabinetOperationService
    {
        [OperationContract(Action = "urn:ICabinetOperationService/GetCryptPassword", ReplyAction = "urn:ICabinetOperationService/GetCryptPasswordResponse")]
        string GetCryptPassword(string companyCode);

        [OperationContract(Action = "urn:ICabinetOperationService/ServerUtcNow", ReplyAction = "urn:ICabinetOperationService/ServerUtcNowResponse")]
        DateTime ServerUtcNow();

        [OperationContract(Action = "urn:ICabinetOperationService/GetCryptPasswordSpecifyAccountName", ReplyAction = "urn:ICabinetOperationService/GetCryptPasswordSpecifyAccountNameResponse")]
        string GetCryptPasswordSpecifyAccountName(string companyCode, string accountName);

        [OperationContract(Action = "urn:ICabinetOperationService/IsAvailableBackupStorage", ReplyAction = "urn:ICabinetOperationService/IsAvailableBackupStorageResponse")]
        bool IsAvailableBackupStorage(string accountName);
    }

    [ServiceContract]
    public interface IVersionCheckService
    {
        [OperationContract(Action = "http://tempuri.org/IVersionCheckService/GetUserVersion", ReplyAction = "http://tempuri.org/IVersionCheckService/GetUserVersionResponse")]
        string GetUserVersion();
    }
}
