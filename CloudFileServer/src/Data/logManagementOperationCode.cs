namespace CloudFileServer.Data
{
    /// <summary>
    /// 管理機能操作ログの操作コード
    /// </summary>
    public enum logManagementOperationCode
    {
        /// <summary>キャビネットユーザ追加</summary>
        CabinetUserAdd = 321,
        /// <summary>キャビネットユーザ更新</summary>
        CabinetUserUpdate,
        /// <summary>キャビネットユーザ削除</summary>
        CabinetUserDelete,
        /// <summary>キャビネットグループ追加</summary>
        CabinetGroupAdd = 331,
        /// <summary>キャビネットグループ更新</summary>
        CabinetGroupUpdate,
        /// <summary>キャビネットグループ削除</summary>
        CabinetGroupDelete,
        /// <summary>キャビネットグループユーザ追加</summary>
        CabinetGroupUserAdd = 341,
        /// <summary>キャビネットグループユーザ削除</summary>
        CabinetGroupUserDelete = 343,
        /// <summary>ドロワー追加</summary>
        DrawerAdd = 411,
        /// <summary>ドロワー更新</summary>
        DrawerUpdate,
        /// <summary>ドロワー削除</summary>
        DrawerDelete,
        /// <summary>ドロワー参照追加</summary>
        DrawerReferenceAdd,
        /// <summary>ドロワー権限ユーザ追加</summary>
        AuthDrawerUserAdd = 421,
        /// <summary>ドロワー権限ユーザ更新</summary>
        AuthDrawerUserUpdate,
        /// <summary>ドロワー権限ユーザ削除</summary>
        AuthDrawerUserDelete,
        /// <summary>ドロワー権限グループ追加</summary>
        AuthDrawerGroupAdd = 431,
        /// <summary>ドロワー権限グループ更新</summary>
        AuthDrawerGroupUpdate,
        /// <summary>ドロワー権限グループ削除</summary>
        AuthDrawerGroupDelete,
    }
}
