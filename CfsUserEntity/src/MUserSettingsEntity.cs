/*
 * Stores one string value per row, keyed only by the inherited PartitionKey and RowKey.
 */
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;
using Microsoft.WindowsAzure.Storage.Table;
using Microsoft.WindowsAzure.Storage.Auth;

namespace CfsUserEntity
{
    public class MUserSettingsEntity : TableEntity
    {
        public string Value { get; set; }
    }
}
