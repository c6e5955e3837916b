/*
 * Hands out WCF clients for three services from one shared instance. Each Create method returns
 * the client cached under its fixed key if present. Otherwise it builds a BasicHttpBinding for a
 * URI from settings, using transport security for https and transport-credential-only otherwise,
 * then caches and returns the new client. Cached clients live until ClearServiceClient empties the
 * cache.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace CloudFileServer.Lib 
{
  internal class WcfServiceClientCreator 
  {
    /// <summary>
    /// The constructor is private, so this is the only instance.
    /// </summary>
    public static WcfServiceClientCreator GetInstance()
    {
      return WcfServiceClientCreator.instance;
    }
    /// <summary>
    /// Maps one fixed key per service to its client, cast back to the concrete type on retrieval.
    /// </summary>
    private Dictionary<string, Object> holder = null;

    private WcfServiceClientCreator()
    {
      // 生成したWCFサービスクライアントを保持する場所は別に作成する。
      holder = new Dictionary<string, object>();
    }

    /// <summary>
    /// エクスポート機能用のサービスクライアントを返す
    /// </summary>
    /// <returns></returns>
    public CabinetOperationServiceWeb.CabinetOperationServiceClient
      CreateCabinetOperationServiceClient()
    {
      //Holderに保持している場合は保持しているものを返す
      if (holder.ContainsKey("CabinetOperationServiceClient")) {
        // A cached client keeps the credentials it was created with, even if the logged-in user
        // has changed since.
        return holder["CabinetOperationServiceClient"] as CabinetOperationServiceWeb.CabinetOperationServiceClient;
      }

      //Holderに保持していない場合は新規作成する
      Uri uri = new Uri(Properties.Settings.Default.UriAddressForLocalReleaseBuild +
                             Properties.Settings.Default.UriAddressCabinetOperationServiceName);

      BasicHttpBinding binding;
      // Both modes send the HTTP credential over the transport, but only https encrypts the
      // traffic.
      if (uri.Scheme == "https")
      {
        binding = new BasicHttpBinding(BasicHttpSecurityMode.Transport);
      }
      else
      {
        binding = new BasicHttpBinding(BasicHttpSecurityMode.TransportCredentialOnly);
      }
      // All four timeouts are ten minutes here, unlike the thirty-second send and receive limits
      // of the other two clients.
      binding.CloseTimeout = TimeSpan.Parse("00:10:00");
      binding.OpenTimeout = TimeSpan.Parse("00:10:00");
      binding.ReceiveTimeout = TimeSpan.Parse("00:10:00");
      binding.SendTimeout = TimeSpan.Parse("00:10:00");
      binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.Basic;
      binding.Security.Message.ClientCredentialType = BasicHttpMessageCredentialType.UserName;

      CabinetOperationServiceWeb.CabinetOperationServiceClient serviceClient = new CabinetOperationServiceWeb.CabinetOperationServiceClient(binding, new EndpointAddress(uri));

      // ユーザ名、パスワードをセットする
      serviceClient.ClientCredentials.UserName.UserName = Global.LoginInfoUser.Username;
      serviceClient.ClientCredentials.UserName.Password = Global.LoginInfoUser.Password;

      // The ContainsKey check above ensures the key is new, since Add throws on a duplicate.
      holder.Add("CabinetOperationServiceClient", serviceClient);
      return serviceClient;
    }

    /// <summary>
    /// 認証用のサービスクライアントを返す
    /// </summary>
    /// <returns></returns>
    public CabinetAuthServiceWeb.CabinetAuthServiceClient
      CreateCabinetAuthServiceClient()
    {
      //Holderに保持している場合は保持しているものを返す
      if (holder.ContainsKey("CabinetAuthServiceClient"))
      {
        return holder["CabinetAuthServiceClient"] as CabinetAuthServiceWeb.CabinetAuthServiceClient;
      }

      //Holderに保持していない場合は新規作成する
      Uri uri = JudgeCabinetAuthServiceUri();
      BasicHttpBinding binding;
      if (uri.Scheme == "https")
      {
        binding = new BasicHttpBinding(BasicHttpSecurityMode.Transport);
      }
      else
      {
        binding = new BasicHttpBinding(BasicHttpSecurityMode.TransportCredentialOnly);
      }
      binding.CloseTimeout = TimeSpan.Parse("00:10:00");
      binding.OpenTimeout = TimeSpan.Parse("00:10:00");
      binding.ReceiveTimeout = TimeSpan.Parse("00:00:30");
      binding.SendTimeout = TimeSpan.Parse("00:00:30");

      // Unlike the operation client, this client gets no user name or password.
      CabinetAuthServiceWeb.CabinetAuthServiceClient serviceClient = new CabinetAuthServiceWeb.CabinetAuthServiceClient(binding, new EndpointAddress(uri));

      holder.Add("CabinetAuthServiceClient", serviceClient);
      return serviceClient;
    }

    /// <summary>
    /// バージョンチェック用のサービスクライアントを返す
    /// </summary>
    /// <returns></returns>
    public VersionCheckServiceWeb.VersionCheckServiceClient
      CreateVersionCheckServiceClient()
    {
      //Holderに保持している場合は保持しているものを返す
      if (holder.ContainsKey("VersionCheckServiceClient"))
      {
        return holder["VersionCheckServiceClient"] as VersionCheckServiceWeb.VersionCheckServiceClient;
      }

      //Holderに保持していない場合は新規作成する
      Uri uri = new Uri(Properties.Settings.Default.UriAddressForLocalReleaseBuild + Properties.Settings.Default.UriAddressVersionCheckServiceName);
      BasicHttpBinding binding;
      if (uri.Scheme == "https")
      {
        binding = new BasicHttpBinding(BasicHttpSecurityMode.Transport);
      }
      else
      {
        binding = new BasicHttpBinding(BasicHttpSecurityMode.TransportCredentialOnly);
      }
      binding.CloseTimeout = TimeSpan.Parse("00:10:00");
      binding.OpenTimeout = TimeSpan.Parse("00:10:00");
      binding.ReceiveTimeout = TimeSpan.Parse("00:00:30");
      binding.SendTimeout = TimeSpan.Parse("00:00:30");

      VersionCheckServiceWeb.VersionCheckServiceClient serviceClient = new VersionCheckServiceWeb.VersionCheckServiceClient(binding, new EndpointAddress(uri));

      holder.Add("VersionCheckServiceClient", serviceClient);
      return serviceClient;
    }

    /// <summary>
    /// 認証用サービスの接続先のURIを決定する。
    /// </summary>
    /// <returns>接続先のURI</returns>
    public static Uri JudgeCabinetAuthServiceUri()
    {
      // Base address and service name are simply concatenated, so any separator must already be in
      // the settings values. An invalid result throws UriFormatException.
      return new Uri(Properties.Settings.Default.UriAddressForLocalReleaseBuild +
                        Properties.Settings.Default.UriAddressCabinetAuthServiceName);
    }

    /// <summary>
    /// サービスクライアント群をholderから解放する
    /// </summary>
    public void ClearServiceClient()
    {
      // WCFのサービスクライアントで保持しているものをすべて解放する。
      holder.Clear();
    }//関数

    /// <summary>
    /// Created during type initialization, before the first GetInstance call returns.
    /// </summary>
    private static WcfServiceClientCreator instance = new WcfServiceClientCreator();
  }//クラス
}
