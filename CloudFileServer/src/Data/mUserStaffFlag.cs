namespace CloudFileServer.Data
{
    /// <summary>
    /// mUserStaffFlag
    /// </summary>
    public enum mUserStaffFlag
    {
        /// <summary>
        /// Implicit values run from 0 for Unallocation to 7 for Others; insert new members only at
        /// the end.
        /// </summary>
        Unallocation,      //未選択
        Director,          //上司
        RegularEmployee,   //社員
        NonRegularEmployee,
        ContractWorker,
        PartTimeWorker,
        Outside,           //社外
        Others,            //その他
    }
}
