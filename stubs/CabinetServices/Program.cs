// Stand-in for the sign-in service and its server. The program signs in and gets its storage
// account, file password and server time from three SOAP services that are not part of it:
// CabinetAuthService, CabinetOperationService and VersionCheckService. They are not rebuilt here.
// This console program hosts the operations the program calls, at the same actions, and answers
// them from the tables in local storage (Azurite), so that the program's own code can run on this
// machine.
using System;
using System.IO;
using System.ServiceModel;
using System.Threading;

namespace CabinetServices
{
    class Program
    {
        static void Main(string[] args)
        {
            string baseAddress = args.Length > 0 ? args[0] : "http://127.0.0.1:8733/";

            Store.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "seed.json"));

            Open(typeof(CabinetAuthService), typeof(ICabinetAuthService), baseAddress + "CabinetAuthService.svc");
            Open(typeof(CabinetOperationService), typeof(ICabinetOperationService), baseAddress + "CabinetOperationService.svc");
            Open(typeof(VersionCheckService), typeof(IVersionCheckService), baseAddress + "VersionCheckService.svc");
            Console.WriteLine("Listening on " + baseAddress);

            Thread.Sleep(Timeout.Infinite);
        }

        static void Open(Type service, Type contract, string address)
        {
            ServiceHost host = new ServiceHost(service, new Uri(address));
            host.AddServiceEndpoint(contract, new BasicHttpBinding(BasicHttpSecurityMode.None), "");
            host.Open();
        }
    }
}
