/*
 * Extension methods that turn CheckResult and UpdateKbn values into the Japanese text written to
 * the result CSV's result and change-kind columns. Any value without a matching case maps to an
 * empty string.
 */
namespace CloudFileServer.Export
{
    public static class CheckResultEx
    {
        public static string DiffString(this CheckResult result) 
        {
            switch (result)
            {
                case CheckResult.OK:
                    return "差分なし";

                case CheckResult.NG:
                    return "差分あり";
            }
            // Values other than OK and NG give an empty string, which is written as an empty
            // quoted field.
            return string.Empty;
        }
    }

    public static class UpdateKbnEx
    {
        public static string Label(this UpdateKbn kbn)
        {
            switch (kbn)
            {
                case UpdateKbn.NoChange:
                    return "変更なし";

                case UpdateKbn.Add:
                    return "新規";

                case UpdateKbn.Modify:
                    return "更新";

                case UpdateKbn.Delete:
                    return "削除";
            }
            return string.Empty;
        }
    }
}
