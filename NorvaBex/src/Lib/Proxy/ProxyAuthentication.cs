/*
 * Detects whether a failed web request was refused with HTTP 407 by a proxy. It checks the
 * exception itself or, for non-WebException errors, each level of its inner exception chain. It
 * also sets a user name and password on the process-wide default proxy, and the enum's numbered
 * values are stored as settings, so they must keep their numbers.
 */
using System;
using System.Net;


namespace NorvaBex.Lib.Proxy
{
    public class ProxyAuthentication
    {
        /// <summary>
        /// プロキシの認証情報の種類（設定値として保存される）
        /// </summary>
        public enum CredentialType
        {
            /// <summary>ネットワークアカウント</summary>
            NetworkAccount = 1,
            /// <summary>既定の資格情報</summary>
            DefaultCredential = 2,
            /// <summary>ユーザー名とパスワード</summary>
            UsernamePassword = 3,
        }

        /// <summary>
        /// プロキシ認証が必要かどうかの判定処理
        /// </summary>
        /// <param name="ex"></param>
        /// <returns></returns>
        public static bool IsProxyAuthenticationRequired(Exception ex)
        {
            //例外で帰ってきたステータスがプロキシ認証必要だった場合
            if(ex is WebException)
            {
                // ex as WebException has static type WebException, so this calls the private
                // overload below rather than recursing, and a WebException's own inner exceptions
                // are not examined.
                if (IsProxyAuthenticationRequired(ex as WebException) == true)
                {
                    return true;
                }
            }
            else
            {
                //InnerExceptionを処理する
                Exception innerEx = null;

                if(ex.InnerException != null)
                {
                    //現在のinnerexに内部例外をすべて代入する
                    while (true)
                    {
                        // innerEx starts null, so the first pass takes ex.InnerException and each
                        // later pass steps one level deeper; e.g. for an outer error wrapping an
                        // IOException that wraps a 407 WebException, the second pass returns true.
                        if (innerEx == null)
                        {
                            innerEx = ex.InnerException;
                        }
                        else
                        {
                            innerEx = innerEx.InnerException;
                        }
                        
                        //現在検索している内部例外
                        if (innerEx != null)
                        {
                            //検索している例外でプロキシ認証が必要かどうかを確認
                            if (innerEx is WebException && IsProxyAuthenticationRequired(innerEx as WebException) == true)
                            {
                                return true;
                            }
                        }
                        else
                        {
                            //全部を確認しても認証が必要な例外が見つからない場合
                            break;
                        }
                    }
                }
            }        

            return false;
        }


        private static bool IsProxyAuthenticationRequired(WebException ex)
        {
            // Only ProtocolError carries a server response to inspect; other statuses, such as
            // timeouts, yield false.
            if (ex.Status == WebExceptionStatus.ProtocolError)
            {
                // The as cast gives null for non-HTTP responses, which the null check turns into
                // false.
                var response = ex.Response as System.Net.HttpWebResponse;

                if (response != null && response.StatusCode == HttpStatusCode.ProxyAuthenticationRequired)
                {
                    return true;
                }
            }

            return false;
        }


        public static void SetProxyCredentials(string userName, string password)
        {
            // DefaultWebProxy is shared by the whole process, so these credentials apply to every
            // later request that goes through the default proxy.
            WebRequest.DefaultWebProxy.Credentials = new NetworkCredential(userName, password);
        }

      }
}
