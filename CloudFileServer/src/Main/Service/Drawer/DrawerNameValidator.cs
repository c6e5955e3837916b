/*
 * Checks a proposed drawer name for length and for a clash with other drawers of the same cabinet,
 * looked up in the drawer table of the selected backup-generation storage account. The constructor
 * fixes the cabinet, the container being edited and the parent drawer code; callers then set
 * Value, call Validate and read Reason when it returns false. A null parent code compares the name
 * with top-level drawers by DrawerName; any other code compares it with that parent's sub-drawers
 * by SubDrawerName.
 */
using CloudFileServer.AzureStorage.BlobStorage;
using CloudFileServer.AzureStorage.TableStorage;
using CloudFileServer.Lib;
using CloudFileServer.Lib.Input;
using CloudFileServer.Main.Service.Dto;
using CloudFileServer.Properties;
using CfsUserEntity;
using System.Collections.Generic;
using System.Linq;

namespace CloudFileServer.Main.Service.Drawer
{
    /// <summary>
    /// 引き出し名バリデータクラス
    /// </summary>
    class DrawerNameValidator : IValidator
    {
        // キャビネットDTO
        private CabinetDto cabinet;

        // 選択しているコンテナ名
        private string selectedContainerName;

        // 親の引き出しコード
        private string parentDrawerCode;

        /// <summary>
        /// 値
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// 理由
        /// </summary>
        public string Reason { get; private set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="cabinet">キャビネット</param>
        /// <param name="selectedContainerName">選択しているコンテナ名</param>
        /// <param name="parentDrawerCode">親の引き出しコード</param>
        public DrawerNameValidator(CabinetDto cabinet, string selectedContainerName, string parentDrawerCode )
        {
            this.cabinet = cabinet;
            // Rows whose ContainerName equals this value are skipped in both duplicate searches,
            // so the drawer held in this container never clashes with its own current name.
            this.selectedContainerName = selectedContainerName;
            // Null selects the top-level search in Validate; any other value selects the
            // sub-drawer search under this parent.
            this.parentDrawerCode = parentDrawerCode;
        }

        /// <summary>
        /// 引き出し名の正当性を検証する
        /// </summary>
        /// <returns>引き出し名が正しければtrue、正しくなければfalse</returns>
        public bool Validate()
        {
            // 引き出し名を入力していない、または、長すぎる場合
            if (string.IsNullOrEmpty(this.Value) || (this.Value.Length > 255))
            {
                // Empty and over-long names share one message built from the range 1 to 255, so a
                // 256-character name fails here while a 255-character one goes on to the duplicate
                // search.
                this.Reason = string.Format(Resources.MsgValidateLength,
                    Resources.LabelDrawerName , 1 , 255);
                return false;
            }

            // 大分類の引き出しの場合
            if (parentDrawerCode == null)
            {
                // テーブルのエンティティを使用
                MDrawerTable table = new MDrawerTable(Global.SelectedBackupGenerationStorageAccountName);

                // 引き出し一覧を取得
                List<MDrawerEntity> drawerList = table.Search(cabinet.CompanyCode, cabinet.Code);

                // 同じ引き出し名が存在するか検索
                MDrawerEntity drawer = drawerList.FirstOrDefault(e =>
                    e.ContainerName != selectedContainerName && e.SubDrawerCode == null &&
                    string.Compare(e.DrawerName, this.Value, true) == 0);

                // 同じ引き出し名が存在するので理由を入れてfalseで返す
                if (drawer != null)
                {
                    // メッセージには「中分類」の文字はいれない（dialog Msg Okボタンエリヤがおおきくなってしまうことをさける）
                    this.Reason = Resources.MsgValidateSameDrawerName;
                    // The match ignores case, so entering "Docs" is refused when another top-level
                    // drawer is named "docs".
                    return false;
                }
            }
            // 中分類の引き出しの場合
            else
            {
                // テーブルのエンティティを使用
                MDrawerTable table = new MDrawerTable(Global.SelectedBackupGenerationStorageAccountName);

                // 中分類の引き出し一覧を取得
                List<MDrawerEntity> drawerList = table.Search(cabinet.CompanyCode, cabinet.Code , parentDrawerCode);

                // 同じ引き出し名が存在するか検索
                MDrawerEntity drawer = drawerList.FirstOrDefault(e =>
                    e.ContainerName != selectedContainerName && e.SubDrawerCode != null &&
                    string.Compare(e.SubDrawerName, this.Value, true) == 0);

                // 同じ引き出し名が存在するので理由を入れてfalseで返す
                if (drawer != null)
                {
                    // This match reads SubDrawerName and needs a non-null SubDrawerCode, again
                    // ignoring case and skipping the selected container.
                    this.Reason = Resources.MsgValidateSameDrawerName;
                    return false;
                }
            }

            // 正当性検査OKなのでtrueで返す
            return true;
        }
    }
}
