/*
 * Builds the list of cabinets a user may open by merging three sources: cabinets the user owns,
 * cabinets granted to the user directly, and cabinets linked to the user's AD groups. Each source
 * adds only codes not yet listed, and owners come first, so an owned cabinet keeps IsOwner true.
 * All tables are opened on the currently selected backup-generation storage account. The result is
 * sorted by name.
 */
using System;
using System.Collections.Generic;

using System.Xml.XPath;
using System.Linq;

using CloudFileServer.Main.Service.Dto;
using CloudFileServer.AzureStorage.TableStorage;
using CloudFileServer.AzureStorage.BlobStorage;

namespace CloudFileServer.Main.Service.Cabinet
{
    class CabinetManager
    {
        /// <summary>
        /// 指定社員が利用できるキャビネットリストを返します。非公開だが所有者ではないキャビネットは含まれない。
        /// AD連携と新規さんの認証を統合する前提で作られたメソッドではないので注意すること。
        /// </summary>
        public List<CabinetDto> GetCabinetList(UserDto user)
        {
            List<CabinetDto> aResult = new List<CabinetDto>();

            MCabinetTable objMCabinetT = new MCabinetTable(Global.SelectedBackupGenerationStorageAccountName);
            // With no cabinet master rows for the company, the method returns an empty list before
            // any permission is read.
            List<CfsUserEntity.MCabinetEntity> aMCabEntites = objMCabinetT.Search(user.CompanyCode);

            // キャビネットが一個も登録されていない状態
            if (aMCabEntites == null || aMCabEntites.Count == 0)
                return aResult;

            // 共通データの取得
            AuthCabinetTable objAuthCT = new AuthCabinetTable(Global.SelectedBackupGenerationStorageAccountName);
            List<CfsUserEntity.AuthCabinetEntity> aAuthCEntities = objAuthCT.Search(user.CompanyCode, user.Id);

            // 最初に、所有者キャビネットのリストを入れる。
            foreach (var authCEntity in aAuthCEntities)
            {
                // Owner rows are matched against the in-memory master list; a row whose cabinet is
                // not in it throws CabinetNotFoundException.
                CfsUserEntity.MCabinetEntity objMCEntity = aMCabEntites.Where(entity => entity.CabinetCode == authCEntity.CabinetCode).ToList().FirstOrDefault();

                if (objMCEntity == null)
                    throw new CabinetNotFoundException("キャビネットなし。");

                aResult.Add(new CabinetDto()
                {
                    CompanyCode = objMCEntity.CompanyCode,
                    Code = objMCEntity.CabinetCode,
                    Name = objMCEntity.CabinetName,
                    IsPrivate = objMCEntity.PrivateFlag,
                    IsOwner = true,
                    LimitSizeActual = objMCEntity.LimitSizeActual
                });
            }

            // 次に、権限があるキャビネットのリストのうち、既に突っ込んだ所有者キャビネットと被らないキャビネットを入れる。
            // AD制限とかそういった他の要素の拡張をしにくいメソッドなので注意が必要

            List<string> aCabinetCodesInList = aResult.Select(entity => entity.Code).Distinct().ToList();

            // The owner codes were captured once before this loop, so they are the only codes the
            // direct-grant loop skips.
            MCabinetUserTable objMCUserT = new MCabinetUserTable(Global.SelectedBackupGenerationStorageAccountName);
            List<CfsUserEntity.MCabinetUserEntity> aMCUEntities = objMCUserT.Search(user.CompanyCode, user.Id);

            // バックアップモードの時
            if (Global.IsBackupMode)
            {
                // In backup mode only grants marked for backup access count.
                aMCUEntities = aMCUEntities.Where(e => e.BackupAccess).ToList();
            }

            foreach (CfsUserEntity.MCabinetUserEntity entity in aMCUEntities)
            {
                // 所有者キャビネットで入っていたら
                if (aCabinetCodesInList.Contains(entity.CabinetCode))
                    continue;
                // 入ってなかったら

                List<CfsUserEntity.MCabinetEntity> aEntity = objMCabinetT.Search(entity.CompanyCode, entity.CabinetCode);

                // Here the master row is fetched per cabinet, by the company and code on the
                // grant, rather than taken from the list loaded above; no row throws.
                CfsUserEntity.MCabinetEntity cabEntity = aEntity.FirstOrDefault();

                if (cabEntity == null)
                {
                    throw new CabinetNotFoundException("キャビネットなし。");
                }

                // Granted cabinets leave IsOwner at its default.
                aResult.Add(new CabinetDto()
                {
                    CompanyCode = cabEntity.CompanyCode,
                    Code = cabEntity.CabinetCode,
                    Name = cabEntity.CabinetName,
                    IsPrivate = cabEntity.PrivateFlag,
                    LimitSizeActual = cabEntity.LimitSizeActual
                });

            }

            MAdGroupUserTable objMAdGUserT = new MAdGroupUserTable(Global.SelectedBackupGenerationStorageAccountName);
            // Group membership is looked up by user id alone, and cabinet links by group code
            // alone, with no company filter.
            List<CfsUserEntity.MAdGroupUserEntity> aMAdGUEntities = objMAdGUserT.SearchByUserId(user.Id);
            MCabinetAdGroupTable objMCAdGT = new MCabinetAdGroupTable(Global.SelectedBackupGenerationStorageAccountName);

            foreach (var Entity in aMAdGUEntities)
            {
                List<CfsUserEntity.MCabinetAdGroupEntity> CabinetAdGroupEntities = objMCAdGT.SearchByGroupCode(Entity.GroupCode);

                // Groups with no cabinet links are skipped.
                if (CabinetAdGroupEntities.Count < 1)
                {
                    continue;
                }

                foreach (CfsUserEntity.MCabinetAdGroupEntity mCabinetAdGroupEntity in CabinetAdGroupEntities)
                {
                    // Checks the growing result case-insensitively, so a cabinet already added
                    // above or reached through an earlier group is not added again.
                    bool exist = aResult.Exists(m => m.Code.Equals(mCabinetAdGroupEntity.CabinetCode, StringComparison.CurrentCultureIgnoreCase));

                    if (!exist)
                    {
                        List<CfsUserEntity.MCabinetEntity> mCabinetEntities = objMCabinetT.Search(mCabinetAdGroupEntity.CompanyCode, mCabinetAdGroupEntity.CabinetCode);
                        CfsUserEntity.MCabinetEntity mCabinetEntity = mCabinetEntities.FirstOrDefault();

                        // Company and code come from the group link, while name, privacy flag and
                        // size limit come from the master row.
                        aResult.Add(new CabinetDto()
                        {
                            CompanyCode = mCabinetAdGroupEntity.CompanyCode,
                            Code = mCabinetAdGroupEntity.CabinetCode,
                            Name = mCabinetEntity.CabinetName,
                            IsPrivate = mCabinetEntity.PrivateFlag,
                            LimitSizeActual = mCabinetEntity.LimitSizeActual
                        });
                    }
                }
            }

            // 一応ソートする
            aResult.Sort(delegate(CabinetDto e1, CabinetDto e2)
            {
                // Culture-sensitive name comparison; List.Sort is not stable, so entries with
                // equal names have no guaranteed order.
                return e1.Name.CompareTo(e2.Name);
            });

            return aResult;
        }
    }
}
