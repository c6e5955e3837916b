using System;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;
using Microsoft.WindowsAzure.Storage.Table;
using Microsoft.WindowsAzure.Storage.Auth;

namespace CfsUserEntity
{
    /// <summary>
    /// Login session row. ExpireDate marks when it stops being valid.
    /// </summary>
    public class MSessionEntity : TableEntity
    {
        /// <summary>
        /// 企業IDを取得または設定します。
        /// </summary>
        /// <value>企業ID。</value>
        public string CompanyCode { get; set; }

        /// <summary>
        /// セッションIDを取得または設定します。
        /// </summary>
        /// <value>セッションID。</value>
        public string SessionId { get; set; }

        /// <summary>
        /// ユーザーIDを取得または設定します。
        /// </summary>
        /// <value>ユーザーID。</value>
        public string UserId { get; set; }

        /// <summary>
        /// 機能フラグ
        /// </summary>
        /// <value>機能フラグ。</value>
        public int FunctionalFlag { get; set; }

        /// <summary>
        /// 有効期限
        /// </summary>
        /// <value>有効期限。</value>
        public DateTime ExpireDate { get; set; }

        /// <summary>
        /// MSessionEntity 新しいインスタンスの初期化を行います。
        /// </summary>
        public MSessionEntity() { }

        /// <summary>
        /// MSessionEntity 新しいインスタンスの初期化を行います。
        /// </summary>
        /// <param name="partitionKey">パーティションキー</param>
        /// <param name="rowKey">ローキー</param>
        /// <param name="companyCode">企業コード</param>
        /// <param name="sessionId">セッションID</param>
        /// <param name="userId">ユーザーID</param>
        /// <param name="functionalFlag">機能フラグ</param>
        /// <param name="expireDate">有効期限日</param>
        public MSessionEntity(string partitionKey, string rowKey, string companyCode, string sessionId, string userId, int functionalFlag, DateTime expireDate)
        {
            // Keys are stored as passed. SessionId is kept as its own column, separate from the
            // keys.
            this.PartitionKey = partitionKey;
            this.RowKey = rowKey;
            this.CompanyCode = companyCode;
            this.SessionId = sessionId;
            this.UserId = userId;
            this.FunctionalFlag = functionalFlag;
            this.ExpireDate = expireDate;
        }
    }

}
