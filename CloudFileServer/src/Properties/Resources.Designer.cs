namespace CloudFileServer.Properties {
    using System;
    
    
    /// <summary>
    ///   ローカライズされた文字列などを検索するための、厳密に型指定されたリソース クラスです。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder クラスが ResGen
    // または Visual Studio のようなツールを使用して自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションと共に
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   このクラスで使用されているキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("CloudFileServer.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   厳密に型指定されたこのリソース クラスを使用して、すべての resource lookup に対し 
        ///   現在のスレッドの CurrentUICulture プロパティをオーバーライドします。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   「バックアップ」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string Backup {
            get {
                return ResourceManager.GetString("Backup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「キャンセル」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string ButtonCancelOnProxyCredentialsDialog {
            get {
                return ResourceManager.GetString("ButtonCancelOnProxyCredentialsDialog", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「ログイン」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string ButtonLogin {
            get {
                return ResourceManager.GetString("ButtonLogin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「いいえ」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string ButtonNo {
            get {
                return ResourceManager.GetString("ButtonNo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「OK」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string ButtonOk {
            get {
                return ResourceManager.GetString("ButtonOk", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「OK」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string ButtonOkOnProxyCredentialsDialog {
            get {
                return ResourceManager.GetString("ButtonOkOnProxyCredentialsDialog", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「オプションを閉じる」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string ButtonOptionClose {
            get {
                return ResourceManager.GetString("ButtonOptionClose", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「オプション」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string ButtonOptionOpen {
            get {
                return ResourceManager.GetString("ButtonOptionOpen", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「はい」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string ButtonYes {
            get {
                return ResourceManager.GetString("ButtonYes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「..」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string GridFilesParentDirectory {
            get {
                return ResourceManager.GetString("GridFilesParentDirectory", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「接続先」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string LabelDomain {
            get {
                return ResourceManager.GetString("LabelDomain", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「引出名」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string LabelDrawerName {
            get {
                return ResourceManager.GetString("LabelDrawerName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「ファイル名またはフォルダ名」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string LabelFileOrDirectoryName {
            get {
                return ResourceManager.GetString("LabelFileOrDirectoryName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「フォルダ名」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string LabelFolderName {
            get {
                return ResourceManager.GetString("LabelFolderName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「キャンセルしています...」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string LabelGuideCancelingOnStatusBar {
            get {
                return ResourceManager.GetString("LabelGuideCancelingOnStatusBar", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「コピーしています...」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string LabelGuideCopyingOnStatusBar {
            get {
                return ResourceManager.GetString("LabelGuideCopyingOnStatusBar", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「移動しています...」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string LabelGuideCuttingOnStatusBar {
            get {
                return ResourceManager.GetString("LabelGuideCuttingOnStatusBar", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「復号しています...」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string LabelGuideDecryptingOnStatusBar {
            get {
                return ResourceManager.GetString("LabelGuideDecryptingOnStatusBar", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「削除しています...」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string LabelGuideDeletingOnStatusBar {
            get {
                return ResourceManager.GetString("LabelGuideDeletingOnStatusBar", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「ごみ箱から削除しています...」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string LabelGuideDeletingOnStatusBarOnDustBox {
            get {
                return ResourceManager.GetString("LabelGuideDeletingOnStatusBarOnDustBox", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「ダウンロードしています...」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string LabelGuideDownloadingOnStatusBar {
            get {
                return ResourceManager.GetString("LabelGuideDownloadingOnStatusBar", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「準備しています...」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string LabelGuidePreparingOnStatusBar {
            get {
                return ResourceManager.GetString("LabelGuidePreparingOnStatusBar", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「ごみ箱から復元しています...」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string LabelGuideRestoringOnStatusBarOnDustBox {
            get {
                return ResourceManager.GetString("LabelGuideRestoringOnStatusBarOnDustBox", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「検索しています...」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string LabelGuideSearchingOnStatusBar {
            get {
                return ResourceManager.GetString("LabelGuideSearchingOnStatusBar", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「ユーザーID」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string LabelId {
            get {
                return ResourceManager.GetString("LabelId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「言語」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string LabelLanguage {
            get {
                return ResourceManager.GetString("LabelLanguage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「場所: {0}」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string LabelLocationOnFileSearch {
            get {
                return ResourceManager.GetString("LabelLocationOnFileSearch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「認証アプリに表示されている認証コードを入力してください。」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string LabelMfaLoginDescription {
            get {
                return ResourceManager.GetString("LabelMfaLoginDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「モード」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string LabelMode {
            get {
                return ResourceManager.GetString("LabelMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「パスワード」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string LabelPassword {
            get {
                return ResourceManager.GetString("LabelPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「パスワード」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string LabelPasswordOnProxyCredentialsDialog {
            get {
                return ResourceManager.GetString("LabelPasswordOnProxyCredentialsDialog", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「ユーザー名」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string LabelUserNameOnProxyCredentialsDialog {
            get {
                return ResourceManager.GetString("LabelUserNameOnProxyCredentialsDialog", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「ユーザーID「{0}」はログインに{1}回連続で失敗したため、ロックされました。」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string MsgAccountLock {
            get {
                return ResourceManager.GetString("MsgAccountLock", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「バックアップオプションが有効になっていないため、バックアップモードでログインできません。」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string MsgBackupOptionInvalid {
            get {
                return ResourceManager.GetString("MsgBackupOptionInvalid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「「{0}」は名前として使用できません。」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string MsgBadFileName {
            get {
                return ResourceManager.GetString("MsgBadFileName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「CloudFileServer」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string MsgBoxCaption {
            get {
                return ResourceManager.GetString("MsgBoxCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「保管棚の容量制限を超えるため、処理できません。」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string MsgCabinetLimitSizeOver {
            get {
                return ResourceManager.GetString("MsgCabinetLimitSizeOver", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「ファイルにアクセスできません。{0}」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string MsgCantAccessFile {
            get {
                return ResourceManager.GetString("MsgCantAccessFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「同じ名前のファイル「{0}」が存在するため、コピーできません。」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string MsgCantCopySameNameFile {
            get {
                return ResourceManager.GetString("MsgCantCopySameNameFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「同じ名前のフォルダ「{0}」が存在するため、コピーできません。」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string MsgCantCopySameNameFolder {
            get {
                return ResourceManager.GetString("MsgCantCopySameNameFolder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「同じ名前のファイル「{0}」が存在するため、移動できません。」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string MsgCantMoveSameNameFile {
            get {
                return ResourceManager.GetString("MsgCantMoveSameNameFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「同じ名前のフォルダ「{0}」が存在するため、移動できません。」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string MsgCantMoveSameNameFolder {
            get {
                return ResourceManager.GetString("MsgCantMoveSameNameFolder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「復元先に同じ名前のフォルダ「{0}」が存在するため、復元できません。」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string MsgCantRestoreSameNameFile {
            get {
                return ResourceManager.GetString("MsgCantRestoreSameNameFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「復元先に同じ名前のファイル「{0}」が存在するため、復元できません。」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string MsgCantRestoreSameNameFolder {
            get {
                return ResourceManager.GetString("MsgCantRestoreSameNameFolder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「スペースだけの名前は使用できません。」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string MsgCantUseForFileNameSpaceOnly {
            get {
                return ResourceManager.GetString("MsgCantUseForFileNameSpaceOnly", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「処理中にアプリケーションが終了しました。処理が完了していない可能性があります。」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string MsgCloseBrowser {
            get {
                return ResourceManager.GetString("MsgCloseBrowser", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「企業の容量制限を超えるため、処理できません。」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string MsgCompanyLimitSizeOver {
            get {
                return ResourceManager.GetString("MsgCompanyLimitSizeOver", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「完了しました。」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string MsgComplete {
            get {
                return ResourceManager.GetString("MsgComplete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「この接続先を一覧から削除しますか？」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string MsgConfirmDeleteDomain {
            get {
                return ResourceManager.GetString("MsgConfirmDeleteDomain", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「「{0}」は既に存在します。上書きしますか？」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string MsgDoYouOverwrite {
            get {
                return ResourceManager.GetString("MsgDoYouOverwrite", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「引出が空ではないため、削除できません。」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string MsgDrawerNotEmpty {
            get {
                return ResourceManager.GetString("MsgDrawerNotEmpty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「パスワードを変更しました。」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string MsgEndChangePassword {
            get {
                return ResourceManager.GetString("MsgEndChangePassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「エラーが発生しました。」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string MsgError {
            get {
                return ResourceManager.GetString("MsgError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「選択したバックアップ世代は利用できなくなりました。」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string MsgErrorSelectedBackupGenerationStorageIsNotAvailable {
            get {
                return ResourceManager.GetString("MsgErrorSelectedBackupGenerationStorageIsNotAvailable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「同じ名前のファイルまたはフォルダが既に存在します。」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string MsgExistSameName {
            get {
                return ResourceManager.GetString("MsgExistSameName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「パスワードの有効期限が切れています。パスワードを変更してください。」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string MsgExpiredPassword {
            get {
                return ResourceManager.GetString("MsgExpiredPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「「{0}」は{1}さんが編集中です。」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string MsgFileEditting {
            get {
                return ResourceManager.GetString("MsgFileEditting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「認証コードが正しくありません。」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string MsgIncorrectAuthCode {
            get {
                return ResourceManager.GetString("MsgIncorrectAuthCode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「保存先のパスが正しくありません。{0}」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string MsgInvalidDownloadPath {
            get {
                return ResourceManager.GetString("MsgInvalidDownloadPath", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「パスワードがパスワードポリシーを満たしていません。パスワードを変更してください。」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string MsgInvalidPasswordPattern {
            get {
                return ResourceManager.GetString("MsgInvalidPasswordPattern", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「パスワードは英字と数字を含む8文字以上で入力してください。」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string MsgInvalidPasswordPattern1 {
            get {
                return ResourceManager.GetString("MsgInvalidPasswordPattern1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「パスワードは英大文字、英小文字、数字、記号を含む8文字以上で入力してください。」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string MsgInvalidPasswordPattern2 {
            get {
                return ResourceManager.GetString("MsgInvalidPasswordPattern2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「ローカルディスクの空き容量が不足しています。」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string MsgLocalFreeSpaceShortage {
            get {
                return ResourceManager.GetString("MsgLocalFreeSpaceShortage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「アカウントがロックされているため、ログインできません。」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string MsgLoginFailedByAccountLock {
            get {
                return ResourceManager.GetString("MsgLoginFailedByAccountLock", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「ユーザーIDまたはパスワードが正しくありません。」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string MsgLoginFailedByAuthentication {
            get {
                return ResourceManager.GetString("MsgLoginFailedByAuthentication", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「このコンピューターの時刻がサーバーの時刻と大きくずれているため、ログインできません。時刻を合わせてください。」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string MsgLoginFailedByClientTime {
            get {
                return ResourceManager.GetString("MsgLoginFailedByClientTime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「このユーザーIDは既にログインしています。」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string MsgLoginFailedByDoubleLogin {
            get {
                return ResourceManager.GetString("MsgLoginFailedByDoubleLogin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「アカウントの有効期限が切れているため、ログインできません。」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string MsgLoginFailedByExpiredAccount {
            get {
                return ResourceManager.GetString("MsgLoginFailedByExpiredAccount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「このIPアドレスおよびこのコンピューターからはログインできません。」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string MsgLoginFailedByIpAndMacFiltering {
            get {
                return ResourceManager.GetString("MsgLoginFailedByIpAndMacFiltering", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「このIPアドレスからはログインできません。」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string MsgLoginFailedByIpFiltering {
            get {
                return ResourceManager.GetString("MsgLoginFailedByIpFiltering", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「このコンピューターからはログインできません。」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string MsgLoginFailedByMacFiltering {
            get {
                return ResourceManager.GetString("MsgLoginFailedByMacFiltering", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「現在メンテナンス中のため、ログインできません。」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string MsgMaintaining {
            get {
                return ResourceManager.GetString("MsgMaintaining", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「ネットワークに接続されていません。」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string MsgNetworkUnavailable {
            get {
                return ResourceManager.GetString("MsgNetworkUnavailable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「新しいバージョンがあります。アプリケーションを更新してください。」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string MsgNewVersionExists {
            get {
                return ResourceManager.GetString("MsgNewVersionExists", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「認証コードを入力してください。」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string MsgNoAuthCode {
            get {
                return ResourceManager.GetString("MsgNoAuthCode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「接続先を入力してください。」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string MsgNoDomain {
            get {
                return ResourceManager.GetString("MsgNoDomain", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「ユーザーIDを入力してください。」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string MsgNoID {
            get {
                return ResourceManager.GetString("MsgNoID", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「新しいパスワードと確認用のパスワードが一致しません。」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string MsgNoMatchNewPassword {
            get {
                return ResourceManager.GetString("MsgNoMatchNewPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「現在のパスワードが正しくありません。」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string MsgNoMatchOldPassword {
            get {
                return ResourceManager.GetString("MsgNoMatchOldPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「新しいパスワードを入力してください。」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string MsgNoNewPassword {
            get {
                return ResourceManager.GetString("MsgNoNewPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「新しいパスワード（確認）を入力してください。」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string MsgNoNewPasswordConfirm {
            get {
                return ResourceManager.GetString("MsgNoNewPasswordConfirm", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「現在のパスワードを入力してください。」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string MsgNoOldPassword {
            get {
                return ResourceManager.GetString("MsgNoOldPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「パスワードを入力してください。」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string MsgNoPassword {
            get {
                return ResourceManager.GetString("MsgNoPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「「{0}」が見つかりません。移動または削除された可能性があります。」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string MsgNotFound {
            get {
                return ResourceManager.GetString("MsgNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「対象のフォルダが見つかりません。移動または削除された可能性があります。」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string MsgNotFoundNoTargetName {
            get {
                return ResourceManager.GetString("MsgNotFoundNoTargetName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「貼り付け先のフォルダ「{0}」は、貼り付けるフォルダ「{1}」のサブフォルダです。」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string MsgPasteFolderIsSubFolder {
            get {
                return ResourceManager.GetString("MsgPasteFolderIsSubFolder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「検索するファイル名を入力してください。」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string MsgPleaseInputSearchFileName {
            get {
                return ResourceManager.GetString("MsgPleaseInputSearchFileName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「他の処理と競合した可能性があります。最新の状態に更新してから、もう一度実行してください。」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string MsgProcessCompetedPossibility {
            get {
                return ResourceManager.GetString("MsgProcessCompetedPossibility", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「処理中...」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string MsgProcessing {
            get {
                return ResourceManager.GetString("MsgProcessing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「プロキシサーバーの認証が必要です。ユーザー名とパスワードを入力してください。」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string MsgProxyAuthenticationOnProxyCredentialsDialog {
            get {
                return ResourceManager.GetString("MsgProxyAuthenticationOnProxyCredentialsDialog", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「ユーザーIDと同じパスワードは使用できません。」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string MsgSameNewPasswordAndUserId {
            get {
                return ResourceManager.GetString("MsgSameNewPasswordAndUserId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「現在のパスワードと同じパスワードは使用できません。」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string MsgSameOldAndNewPassword {
            get {
                return ResourceManager.GetString("MsgSameOldAndNewPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「バックアップデータがありません。」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string MsgThereIsNoBackup {
            get {
                return ResourceManager.GetString("MsgThereIsNoBackup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「ログインしているユーザーはこの保管棚の所有者ではありません。」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string MsgUsingUserIdIsntCabinetOwner {
            get {
                return ResourceManager.GetString("MsgUsingUserIdIsntCabinetOwner", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「ファイル名に次の文字は使用できません。{0}」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string MsgValidateFileName {
            get {
                return ResourceManager.GetString("MsgValidateFileName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「フォルダ名に次の文字は使用できません。{0}
        ///また、名前の先頭と末尾に「{1}」は使用できません。」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string MsgValidateFolderName {
            get {
                return ResourceManager.GetString("MsgValidateFolderName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「{0}は{1}文字以上{2}文字以内で入力してください。」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string MsgValidateLength {
            get {
                return ResourceManager.GetString("MsgValidateLength", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「同じ名前の引出が既に存在します。」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string MsgValidateSameDrawerName {
            get {
                return ResourceManager.GetString("MsgValidateSameDrawerName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「バックアップ」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string RadioButtonModeBackup {
            get {
                return ResourceManager.GetString("RadioButtonModeBackup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「通常」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string RadioButtonModeNormal {
            get {
                return ResourceManager.GetString("RadioButtonModeNormal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「CloudFileServer」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string SystemName {
            get {
                return ResourceManager.GetString("SystemName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「ごみ箱」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string TitleDustBox {
            get {
                return ResourceManager.GetString("TitleDustBox", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「エクスポート」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string TitleExport {
            get {
                return ResourceManager.GetString("TitleExport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「ログイン」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string TitleLogin {
            get {
                return ResourceManager.GetString("TitleLogin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「二段階認証」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string TitleMfaLogin {
            get {
                return ResourceManager.GetString("TitleMfaLogin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「パスワード変更」に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string TitlePassword {
            get {
                return ResourceManager.GetString("TitlePassword", resourceCulture);
            }
        }
    }
}
