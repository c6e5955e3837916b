/*
 * Builds text log entries from exceptions or debug messages and writes them to a local file, and
 * also adds them to a cloud log table when a user is logged in. Error reports walk the
 * InnerException chain, capped at ten levels. UploadLocalLog later sends the local file in chunks
 * and deletes it once every chunk is added. The logging and upload methods discard their own
 * exceptions, and local writing and the diagnostic helpers do nothing when Global.IsOutputLocalLog
 * is false.
 */
using System;

namespace CloudFileServer.Lib.Logger
{
  public class Logger
  {
    #region erlog

    /// <summary>
    /// Builds the title, the outer exception's type, message and stack trace, then a section per
    /// inner exception after a separator line. A Win32Exception also gets its ErrorCode and
    /// NativeErrorCode. Any failure is discarded, and the finally block still writes whatever text
    /// was built to the local file.
    /// </summary>
    public static void SendErrorLog(Exception e, String logTitle)
    {


     System.Text.StringBuilder errorLog = null;

      try
      {
        // 親ログ
        errorLog = new System.Text.StringBuilder();

        #region 親ログ生成
        errorLog.AppendLine(logTitle);
        errorLog.AppendLine(e.GetType().ToString());
        errorLog.AppendLine(e.Message);
        if (e is System.ComponentModel.Win32Exception)
        {
          // Win32Exception は ErrorCode が HRESULT で、さらにネイティブコードをラップすることがあるので
          // それぞれ出力する。
          errorLog.AppendLine("HRESULT = " + (e as System.ComponentModel.Win32Exception).ErrorCode.ToString());
          errorLog.AppendLine("Win32エラーコード = " + (e as System.ComponentModel.Win32Exception).NativeErrorCode.ToString());
        }  
        errorLog.AppendLine(e.StackTrace);
        #endregion
        
        // Counts inner sections appended. A chain of three inner exceptions appends three and
        // breaks on the null fourth, while a chain of twelve appends only ten.
        Int32 innerDepth = 0;
        // 子ログ
        while (true)
        {
          // Reassigns the parameter, so after the loop e no longer refers to the exception passed
          // in.
          e = e.InnerException;
          if (e != null)
          {
            #region 子ログ生成
            errorLog.AppendLine("===============================");
            errorLog.AppendLine(e.GetType().ToString());
            errorLog.AppendLine(e.Message);
            if (e is System.ComponentModel.Win32Exception)
            {
              // Win32Exception は ErrorCode が HRESULT で、さらにネイティブコードをラップすることがあるので
              // それぞれ出力する。
              errorLog.AppendLine("HRESULT = " + (e as System.ComponentModel.Win32Exception).ErrorCode.ToString());
              errorLog.AppendLine("Win32エラーコード = " + (e as System.ComponentModel.Win32Exception).NativeErrorCode.ToString());
            }  
            errorLog.AppendLine(e.StackTrace);
            #endregion
          }
          else
            break;

          innerDepth++;
          // ループ回避
          if (innerDepth >= 10)
            break;
        }

        // Without a logged-in user the report goes only to the local file.
        if (Global.LoginInfoUser != null)
        {
          // クラウド送信
          var logEntity = NewLogApplicationEntity("Error", errorLog.ToString());

          var logTable = new CloudFileServer.AzureStorage.TableStorage.LogApplicationTable(null);
          logTable.Add(logEntity);
        }
        // ローカル出力
        LogToLocal(errorLog.ToString());

      }
      catch (Exception)
      {

      }
      finally
      {

        // 保存
        if (errorLog != null)
        {
          LogToLocal(errorLog.ToString());
        }
      }
    }
    #endregion



    #region debuglog

    /// <summary>
    /// Puts title and message on separate lines, sends them to the cloud table when a user is
    /// logged in, and writes them locally; failures are discarded.
    /// </summary>
    public static void SendDebugLog(String logTitle, String logMessage)
    {
      try
      {
        System.Text.StringBuilder debugLog = new System.Text.StringBuilder();
        debugLog.AppendLine(logTitle);
        debugLog.AppendLine(logMessage);

        if (Global.LoginInfoUser != null)
        {
          // クラウド送信
          var logEntity = NewLogApplicationEntity("Debug", debugLog.ToString());

          var logTable = new CloudFileServer.AzureStorage.TableStorage.LogApplicationTable(null);
          logTable.Add(logEntity);
        }

        // ローカル出力
        LogToLocal(debugLog.ToString());

      }
      catch (Exception)
      {
      }
    }
    #endregion

    #region localLog

    /// <summary>
    /// Uses the same layout as SendErrorLog but without the Win32 codes and without cloud sending;
    /// a null exception writes just the message.
    /// </summary>
    public static void LogToLocal(Exception e, String log)
    {
      if (!Global.IsOutputLocalLog)
        return;

      try
      {
        if (e == null)
        {
          LogToLocal(log);
          return;
        }

        // 親ログ
        System.Text.StringBuilder errorLog = new System.Text.StringBuilder();

        errorLog.AppendLine(log);
        #region 親ログ
        errorLog.AppendLine(e.GetType().ToString());
        errorLog.AppendLine(e.Message);
        errorLog.AppendLine(e.StackTrace);
        #endregion

        int innerDepth = 0;
        // 子ログ
        while (true)
        {
          e = e.InnerException;
          if (e != null)
          {
            #region 子ログ
            errorLog.AppendLine("===============================");
            errorLog.AppendLine(e.GetType().ToString());
            errorLog.AppendLine(e.Message);
            errorLog.AppendLine(e.StackTrace);
            #endregion
          }
          else
            break;

          innerDepth++;
          // ループ回避
          if (innerDepth >= 10)
            break;
        }



        // ローカル出力
        LogToLocal(errorLog.ToString());

      }
      catch
      {
      }
    }

    /// <summary>
    /// Appends one line to Global.LocalLogFilePath, creating the file if absent: a local timestamp
    /// with milliseconds, " : ", then the text. The file is opened and closed on every call, and
    /// any I/O failure is dropped.
    /// </summary>
    public static void LogToLocal(String log)
    {
      if (!Global.IsOutputLocalLog)
        return;

      try
      {
        string time = DateTime.Now.ToLocalTime().ToString("yyyy/MM/dd HH:mm:ss.fff");
        // Code page 932 must match the encoding UploadLocalLog reads the file back with.
        using (System.IO.StreamWriter sw = new System.IO.StreamWriter(
          Global.LocalLogFilePath, true, System.Text.Encoding.GetEncoding(932)))
        {
          sw.Write(time);
          sw.Write(" : ");
          sw.WriteLine(log);
        }
      }
      catch
      {
      }



    }

    /// <summary>
    /// ローカルログ（LogToLocalの出力先）をクラウドへ送信し、送信できたらローカルログを削除する。
    /// 送信に失敗した場合は最大10回まで実行し、それでも失敗した場合はローカルログを残して次回に送信する。
    /// </summary>
    public static void UploadLocalLog()
    {
      // ログインしていない場合はクラウドへ送信できない
      if (Global.LoginInfoUser == null)
        return;

      // Each of up to ten attempts rereads the whole file and sends it from the first chunk. An
      // exception ends the attempt, and after ten failures the file is kept for a later call.
      for (int cnt = 0; cnt < 10; cnt++)
      {
        try
        {
          // 送信が済んでいればローカルログはない
          if (!System.IO.File.Exists(Global.LocalLogFilePath))
            return;

          string localLog = System.IO.File.ReadAllText(Global.LocalLogFilePath, System.Text.Encoding.GetEncoding(932));
          var logTable = new CloudFileServer.AzureStorage.TableStorage.LogApplicationTable(null);
          // テーブルの文字列項目は64KB（32K文字）までなので、分けて送信する
          for (int start = 0; start < localLog.Length; start += LOCAL_LOG_UPLOAD_LENGTH)
          {
            // A 65,000-character log gives pieces starting at 0, 30,000 and 60,000 with lengths
            // 30,000, 30,000 and 5,000. An empty file adds nothing and is still deleted.
            logTable.Add(NewLogApplicationEntity("LocalLog", localLog.Substring(start, Math.Min(LOCAL_LOG_UPLOAD_LENGTH, localLog.Length - start))));
          }

          // Reached only when every piece was added without an exception, so a failed attempt
          // keeps the file.
          System.IO.File.Delete(Global.LocalLogFilePath);
          return;
        }
        catch (Exception)
        {
        }
      }
    }

    // ローカルログを1件で送信する文字数
    private const int LOCAL_LOG_UPLOAD_LENGTH = 30000;

    /// <summary>
    /// クラウド送信用のアプリケーションログを生成する。
    /// </summary>
    private static CfsUserEntity.LogApplicationEntity NewLogApplicationEntity(String category, String log)
    {
      // RowKey subtracts the current ticks from DateTime.MaxValue.Ticks, so a later entry gets a
      // smaller number. A new GUID is appended so that two entries in the same tick still get
      // distinct keys. JST_timestamp is the current UTC time plus nine hours.
      return new CfsUserEntity.LogApplicationEntity()
      {
        PartitionKey = CloudFileServer.Properties.Settings.Default.CompanyCode,
        RowKey = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:10}_{1}",
        DateTime.MaxValue.Ticks - DateTime.Now.Ticks, Guid.NewGuid()),
        JST_timestamp = DateTime.Now.ToUniversalTime().AddHours(9),
        Category = category,
        Log = log
      };
    }
    #endregion

    #region getLocalInformation
    /// <summary>
    /// DOSコマンドを実行する。
    /// </summary>
    /// <param name="command"></param>
    public static String ExecuteDosCommand(String command)
    {
      // With local logging off the command is never run and an empty string is returned.
      if (!Global.IsOutputLocalLog)
        return "";

      System.Diagnostics.Process p;
      p = new System.Diagnostics.Process();
      // The shell named by ComSpec runs the command with /c and exits when it finishes; only
      // standard output is captured.
      p.StartInfo.FileName = System.Environment.GetEnvironmentVariable("ComSpec");
      p.StartInfo.UseShellExecute = false;
      p.StartInfo.RedirectStandardOutput = true;
      p.StartInfo.RedirectStandardInput = false;
      p.StartInfo.CreateNoWindow = true;
      p.StartInfo.Arguments = "/c " + command;

      p.Start();

      String returnInformation;
      // Output is read before WaitForExit, because waiting first could hang if the command fills
      // the output pipe.
      returnInformation = p.StandardOutput.ReadToEnd();

      p.WaitForExit();
      p.Close();

      return command + System.Environment.NewLine + returnInformation;
    }

    /// <summary>
    /// ローカルPCのネットワーク情報を取得します。
    /// </summary>
    /// <returns></returns>
    public static String GetIPv4NetworkInterfacesInformation()
    {
      if (!Global.IsOutputLocalLog)
        return "";

      System.Text.StringBuilder returnText = new System.Text.StringBuilder();
      System.Net.NetworkInformation.NetworkInterface[] adapters = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces();
      System.Net.NetworkInformation.IPGlobalProperties properties = System.Net.NetworkInformation.IPGlobalProperties.GetIPGlobalProperties();


      returnText.AppendLine();
      returnText.AppendLine();
      returnText.AppendLine(String.Format("IPv4 interface information for {0}.{1}",
                                                       properties.HostName, properties.DomainName));

      // Adapters without IPv4 support are skipped. Each remaining description is underlined with
      // as many '=' as it has characters, so an 8-character name gets eight.
      foreach (System.Net.NetworkInformation.NetworkInterface adapter in adapters)
      {
        if (adapter.Supports(System.Net.NetworkInformation.NetworkInterfaceComponent.IPv4) == false)
          continue;

        // ネットワークインタフェースの名称を出力する。
        returnText.AppendLine(adapter.Description);
        returnText.AppendLine(String.Empty.PadLeft(adapter.Description.Length, '='));


        System.Net.NetworkInformation.IPInterfaceProperties adapterProperties = adapter.GetIPProperties();
        System.Net.NetworkInformation.IPv4InterfaceProperties ip4properties = adapterProperties.GetIPv4Properties();

        // インターフェイス情報が取得できない場合はその旨を出力する。
        if (ip4properties == null)
        {
          returnText.AppendLine("No IPv4 information is available for this interface.");
          returnText.AppendLine();
          continue;
        }

        returnText.AppendLine(String.Format("  Index ............................. : {0}",
                                       ip4properties.Index));
        returnText.AppendLine(String.Format("  MTU ............................... : {0}",
                   ip4properties.Mtu));
        returnText.AppendLine(String.Format("  APIPA active....................... : {0}",
               ip4properties.IsAutomaticPrivateAddressingActive));
        returnText.AppendLine(String.Format("  APIPA enabled...................... : {0}",
                ip4properties.IsAutomaticPrivateAddressingEnabled));
        returnText.AppendLine(String.Format("  Forwarding enabled................. : {0}",
               ip4properties.IsForwardingEnabled));
        returnText.AppendLine(String.Format("  Uses WINS ......................... : {0}",
                               ip4properties.UsesWins));
        returnText.AppendLine();
      }


      return returnText.ToString();
    }





    /// <summary>
    /// Writes one indented "key : value" line per batch header, then the status code and batch
    /// flag. Returns "" when local logging is off and "null" for a null response.
    /// </summary>
    public static String FormatDataServiceDictionary(System.Data.Services.Client.DataServiceResponse response)
    {
      if (!Global.IsOutputLocalLog)
        return "";

      if (response == null)
        return "null";

      System.Text.StringBuilder returnText = new System.Text.StringBuilder();
      returnText.AppendLine();
      returnText.AppendLine();
      returnText.AppendLine("DataServiceResponse.BatchHeaders");
      foreach (var kvp in response.BatchHeaders)
      {
        returnText.Append(" ");
        returnText.AppendLine(String.Format("{0} : {1}", kvp.Key, kvp.Value));
      }
      returnText.AppendLine(String.Format("DataServiceResponse.BatchStatusCode : {0}", response.BatchStatusCode));
      returnText.AppendLine(String.Format("DataServiceResponse.IsBatchResponse : {0}", response.IsBatchResponse));

      return returnText.ToString();

    }
    #endregion

  }
}
