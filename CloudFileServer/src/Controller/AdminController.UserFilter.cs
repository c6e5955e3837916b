/*
 * Narrows a list of MUserEntity records by optional substring searches on four text fields, then
 * by seven staff-category checkboxes. FilterUser runs the name, ID, section and email searches one
 * after another, and each replaces the working list with a new list of survivors, so the searches
 * combine with AND. It then runs exactly one branch of a long if-else chain. The chain spells out
 * each combination of the seven booleans and keeps users whose StaffFlag equals any selected
 * category, so the categories combine with OR. The narrowed list is returned to the caller.
 */
using CfsUserEntity;
using CloudFileServer.Data;
using CloudFileServer.Properties;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlTypes;
using System.Linq;
using Ionic.Zip;

namespace CloudFileServer.Controller
{
    public partial class AdminController : Controller
    {
        #region データベース反映

        /// <summary>
        /// ユーザーフィルター
        /// </summary>
        /// <param name="entities">登録されたユーザー</param>
        /// <param name="companyCode">会社コード</param>
        /// <param name="userName">ユーザー名</param>
        /// <param name="userId">ユーザーID</param>
        /// <param name="section">セクション名</param>
        /// <param name="email">メール</param>
        /// <param name="isDirector">取締役</param>
        /// <param name="isRegularEmployee">正社員</param>
        /// <param name="isNonRegularEmployee">準社員</param>
        /// <param name="isContractWorker">契約社員</param>
        /// <param name="isPartTimeWorker">パート・アルバイト</param>
        /// <param name="isOutside">出向者</param>
        /// <param name="isOthers">その他</param>
        public List<MUserEntity> FilterUser(List<MUserEntity> entities, string companyCode, string userName,
            string userId, string section, string email, bool isDirector, bool isRegularEmployee,
            bool isNonRegularEmployee, bool isContractWorker, bool isPartTimeWorker, bool isOutside,
            bool isOthers)
        {
            // A null or empty userName skips this step, so an empty name box leaves every user in.
            // The same skip rule holds for the ID, section and email filters below, so only the
            // fields the caller actually fills in take part in the search.
            if (!string.IsNullOrEmpty(userName))
            {
                // The match is a substring test with string.Contains, which is ordinal and
                // case-sensitive. Searching "an" keeps "Dan" but not "Ann" or "DAN". Users whose
                // UserName is null are dropped once a name is given. The null check runs first, so
                // Contains is never called on a null name.
                var result = entities.Where(entity => entity.UserName != null && entity.UserName.Contains(userName));
                // ToList runs the query at once and replaces the working list, so the next filter
                // sees only survivors. The reassignment points the parameter at a new list, and
                // the caller's list object is not emptied or reordered. If entities is null when
                // any filter runs, Where throws ArgumentNullException.
                entities = result.ToList();
            }

            // The ID filter runs on what the name filter left, so a user must match every
            // non-empty text field. For example, name "an" plus ID "7" keeps only users matching
            // both.
            if (!string.IsNullOrEmpty(userId))
            {
                // UserId is matched by substring, not equality. An ID filter of "12" keeps IDs
                // "120", "a12" and "12" alike, so an exact lookup needs the full ID and can still
                // return several users. Null IDs are excluded whenever an ID filter is given.
                var result = entities.Where(entity => entity.UserId != null && entity.UserId.Contains(userId));
                // The result is materialized into a fresh list before the section filter, the same
                // way as after the name filter.
                entities = result.ToList();
            }

            // The section filter uses the same null-or-empty skip rule. Its order relative to the
            // other text filters does not change the final set, only how many users each later
            // step has to scan.
            if (!string.IsNullOrEmpty(section))
            {
                // A section search of "Sales" keeps "Sales" and "Sales 2" but not "sales", because
                // Contains is case-sensitive. A user with no section (null) fails any non-empty
                // section search.
                var result = entities.Where(entity => entity.Section != null && entity.Section.Contains(section));
                entities = result.ToList();
            }

            // The email filter is the last text filter. After it, the working list holds only
            // users matching every filled-in text field, and only the staff-category choice
            // remains.
            if (!string.IsNullOrEmpty(email))
            {
                var result = entities.Where(entity => entity.Email != null && entity.Email.Contains(email));
                entities = result.ToList();
            }

            // From here exactly one branch runs, because every condition tests all seven flags and
            // no two conditions agree on all of them. With all seven checked, the list passes
            // through unchanged. That includes users whose StaffFlag equals none of the seven
            // members, and any narrower selection below would drop them. The chain counts down
            // like a binary number: isDirector changes slowest and isOthers fastest, with true
            // before false, so each run of 16 branches shares its first three flags.
            if (isDirector && isRegularEmployee && isNonRegularEmployee && isContractWorker && isPartTimeWorker &&
                isOutside && isOthers)
            {
            } //すべて選択されているときだけ
            else if (isDirector && isRegularEmployee && isNonRegularEmployee && isContractWorker && isPartTimeWorker &&
                     isOutside && !isOthers)
            {
                // Only isOthers is cleared here. A user is kept if StaffFlag equals any of the six
                // selected members, so an Others user is dropped and a PartTimeWorker user stays.
                // StaffFlag is compared with each enum member cast to int.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.Director || entity.StaffFlag == (int)mUserStaffFlag.RegularEmployee ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.NonRegularEmployee || entity.StaffFlag == (int)mUserStaffFlag.ContractWorker ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.PartTimeWorker || entity.StaffFlag == (int)mUserStaffFlag.Outside);
                // Every category branch ends this way, replacing the working list with the
                // survivors. Control then leaves the chain and goes straight to the single return.
                entities = result.ToList();
            } //その他以外
            else if (isDirector && isRegularEmployee && isNonRegularEmployee && isContractWorker && isPartTimeWorker &&
                     !isOutside && isOthers)
            {
                // Only isOutside is cleared. Given users flagged Outside, Others and Director,
                // this keeps Others and Director and drops Outside.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.Director || entity.StaffFlag == (int)mUserStaffFlag.RegularEmployee ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.NonRegularEmployee || entity.StaffFlag == (int)mUserStaffFlag.ContractWorker ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.PartTimeWorker || entity.StaffFlag == (int)mUserStaffFlag.Others);
                entities = result.ToList();
            } //出向者以外
            else if (isDirector && isRegularEmployee && isNonRegularEmployee && isContractWorker && isPartTimeWorker &&
                     !isOutside && !isOthers)
            {
                // Both isOutside and isOthers are cleared, so only the first five categories
                // survive. A user whose StaffFlag equals neither of the two cleared members and is
                // one of the five stays in the list.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.Director || entity.StaffFlag == (int)mUserStaffFlag.RegularEmployee ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.NonRegularEmployee || entity.StaffFlag == (int)mUserStaffFlag.ContractWorker ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.PartTimeWorker);
                entities = result.ToList();
            }
            else if (isDirector && isRegularEmployee && isNonRegularEmployee && isContractWorker && !isPartTimeWorker &&
                     isOutside && isOthers)
            {
                // isPartTimeWorker is cleared while Outside and Others stay selected. This starts
                // the second set of four branches inside the group where the first four flags are
                // all true.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.Director || entity.StaffFlag == (int)mUserStaffFlag.RegularEmployee ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.NonRegularEmployee || entity.StaffFlag == (int)mUserStaffFlag.ContractWorker ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.Outside || entity.StaffFlag == (int)mUserStaffFlag.Others);
                entities = result.ToList();
            }
            else if (isDirector && isRegularEmployee && isNonRegularEmployee && isContractWorker && !isPartTimeWorker &&
                     isOutside && !isOthers)
            {
                // PartTimeWorker and Others are cleared. The kept set is Director,
                // RegularEmployee, NonRegularEmployee, ContractWorker and Outside.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.Director || entity.StaffFlag == (int)mUserStaffFlag.RegularEmployee ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.NonRegularEmployee || entity.StaffFlag == (int)mUserStaffFlag.ContractWorker ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.Outside);
                entities = result.ToList();
            }
            else if (isDirector && isRegularEmployee && isNonRegularEmployee && isContractWorker && !isPartTimeWorker &&
                     !isOutside && isOthers)
            {
                // PartTimeWorker and Outside are cleared, so Others is kept. A PartTimeWorker user
                // that passed every text filter is still dropped here.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.Director || entity.StaffFlag == (int)mUserStaffFlag.RegularEmployee ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.NonRegularEmployee || entity.StaffFlag == (int)mUserStaffFlag.ContractWorker ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.Others);
                entities = result.ToList();
            }
            else if (isDirector && isRegularEmployee && isNonRegularEmployee && isContractWorker && !isPartTimeWorker &&
                     !isOutside && !isOthers)
            {
                // The last three flags are all false, so the first four categories are kept. Of
                // users flagged ContractWorker, PartTimeWorker and Outside, only the
                // ContractWorker one remains.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.Director || entity.StaffFlag == (int)mUserStaffFlag.RegularEmployee ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.NonRegularEmployee || entity.StaffFlag == (int)mUserStaffFlag.ContractWorker);
                entities = result.ToList();
            } //パトと出向とその他の除外
            else if (isDirector && isRegularEmployee && isNonRegularEmployee && !isContractWorker && isPartTimeWorker &&
                     isOutside && isOthers)
            {
                // isContractWorker is cleared and the three later flags are set. Because the flags
                // are tested in fixed order, this is the first branch of the four where
                // ContractWorker is off and PartTimeWorker is on.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.Director || entity.StaffFlag == (int)mUserStaffFlag.RegularEmployee ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.NonRegularEmployee || entity.StaffFlag == (int)mUserStaffFlag.PartTimeWorker ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.Outside || entity.StaffFlag == (int)mUserStaffFlag.Others);
                entities = result.ToList();
            }
            else if (isDirector && isRegularEmployee && isNonRegularEmployee && !isContractWorker && isPartTimeWorker &&
                     isOutside && !isOthers)
            {
                // ContractWorker and Others are cleared. The kept set is Director,
                // RegularEmployee, NonRegularEmployee, PartTimeWorker and Outside.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.Director || entity.StaffFlag == (int)mUserStaffFlag.RegularEmployee ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.NonRegularEmployee || entity.StaffFlag == (int)mUserStaffFlag.PartTimeWorker ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.Outside);
                entities = result.ToList();
            }
            else if (isDirector && isRegularEmployee && isNonRegularEmployee && !isContractWorker && isPartTimeWorker &&
                     !isOutside && isOthers)
            {
                // ContractWorker and Outside are cleared. A user flagged Others is kept, and one
                // flagged Outside is dropped.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.Director || entity.StaffFlag == (int)mUserStaffFlag.RegularEmployee ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.NonRegularEmployee || entity.StaffFlag == (int)mUserStaffFlag.PartTimeWorker ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.Others);
                entities = result.ToList();
            }
            else if (isDirector && isRegularEmployee && isNonRegularEmployee && !isContractWorker && isPartTimeWorker &&
                     !isOutside && !isOthers)
            {
                // Only ContractWorker, Outside and Others are cleared. PartTimeWorker users stay
                // alongside the first three categories.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.Director || entity.StaffFlag == (int)mUserStaffFlag.RegularEmployee ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.NonRegularEmployee || entity.StaffFlag == (int)mUserStaffFlag.PartTimeWorker);
                entities = result.ToList();
            }
            else if (isDirector && isRegularEmployee && isNonRegularEmployee && !isContractWorker && !isPartTimeWorker &&
                     isOutside && isOthers)
            {
                // ContractWorker and PartTimeWorker are both cleared, while Outside and Others are
                // kept. This is the first of the last four branches with the first three flags
                // set.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.Director || entity.StaffFlag == (int)mUserStaffFlag.RegularEmployee ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.NonRegularEmployee || entity.StaffFlag == (int)mUserStaffFlag.Outside ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.Others);
                entities = result.ToList();
            }
            else if (isDirector && isRegularEmployee && isNonRegularEmployee && !isContractWorker && !isPartTimeWorker &&
                     isOutside && !isOthers)
            {
                // Keeps Director, RegularEmployee, NonRegularEmployee and Outside. An Others user
                // is dropped because isOthers is false.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.Director || entity.StaffFlag == (int)mUserStaffFlag.RegularEmployee ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.NonRegularEmployee || entity.StaffFlag == (int)mUserStaffFlag.Outside);
                entities = result.ToList();
            }
            else if (isDirector && isRegularEmployee && isNonRegularEmployee && !isContractWorker && !isPartTimeWorker &&
                     !isOutside && isOthers)
            {
                // Keeps Director, RegularEmployee, NonRegularEmployee and Others. An Outside user
                // is dropped because isOutside is false.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.Director || entity.StaffFlag == (int)mUserStaffFlag.RegularEmployee ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.NonRegularEmployee || entity.StaffFlag == (int)mUserStaffFlag.Others);
                entities = result.ToList();
            }
            else if (isDirector && isRegularEmployee && isNonRegularEmployee && !isContractWorker && !isPartTimeWorker &&
                     !isOutside && !isOthers)
            {
                // Only the first three flags are set, so exactly those three categories survive.
                // This ends the 16 combinations with Director, RegularEmployee and
                // NonRegularEmployee all checked.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.Director || entity.StaffFlag == (int)mUserStaffFlag.RegularEmployee ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.NonRegularEmployee);
                entities = result.ToList();
            }
            //準社員以外
            else if (isDirector && isRegularEmployee && !isNonRegularEmployee && isContractWorker && isPartTimeWorker &&
                     isOutside && isOthers)
            {
                // NonRegularEmployee is the first flag cleared here and the remaining four are
                // set. The next 16 branches repeat the previous block's pattern for the last four
                // flags, with NonRegularEmployee excluded throughout.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.Director || entity.StaffFlag == (int)mUserStaffFlag.RegularEmployee ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.ContractWorker || entity.StaffFlag == (int)mUserStaffFlag.PartTimeWorker ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.Outside || entity.StaffFlag == (int)mUserStaffFlag.Others);
                entities = result.ToList();
            }
            else if (isDirector && isRegularEmployee && !isNonRegularEmployee && isContractWorker && isPartTimeWorker &&
                     isOutside && !isOthers)
            {
                // NonRegularEmployee and Others are cleared. For example, from users flagged
                // NonRegularEmployee, Outside and Director, Outside and Director are kept.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.Director || entity.StaffFlag == (int)mUserStaffFlag.RegularEmployee ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.ContractWorker || entity.StaffFlag == (int)mUserStaffFlag.PartTimeWorker ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.Outside);
                entities = result.ToList();
            }
            else if (isDirector && isRegularEmployee && !isNonRegularEmployee && isContractWorker && isPartTimeWorker &&
                     !isOutside && isOthers)
            {
                // NonRegularEmployee and Outside are cleared, so an Others user is kept and an
                // Outside user is dropped.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.Director || entity.StaffFlag == (int)mUserStaffFlag.RegularEmployee ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.ContractWorker || entity.StaffFlag == (int)mUserStaffFlag.PartTimeWorker ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.Others);
                entities = result.ToList();
            }
            else if (isDirector && isRegularEmployee && !isNonRegularEmployee && isContractWorker && isPartTimeWorker &&
                     !isOutside && !isOthers)
            {
                // NonRegularEmployee, Outside and Others are cleared. The kept set is Director,
                // RegularEmployee, ContractWorker and PartTimeWorker.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.Director || entity.StaffFlag == (int)mUserStaffFlag.RegularEmployee ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.ContractWorker || entity.StaffFlag == (int)mUserStaffFlag.PartTimeWorker);
                entities = result.ToList();
            }
            else if (isDirector && isRegularEmployee && !isNonRegularEmployee && isContractWorker && !isPartTimeWorker &&
                     isOutside && isOthers)
            {
                // NonRegularEmployee and PartTimeWorker are cleared, and the last two flags are
                // set.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.Director || entity.StaffFlag == (int)mUserStaffFlag.RegularEmployee ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.ContractWorker || entity.StaffFlag == (int)mUserStaffFlag.Outside ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.Others);
                entities = result.ToList();
            }
            else if (isDirector && isRegularEmployee && !isNonRegularEmployee && isContractWorker && !isPartTimeWorker &&
                     isOutside && !isOthers)
            {
                // Keeps Director, RegularEmployee, ContractWorker and Outside. Users in the three
                // cleared categories are removed.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.Director || entity.StaffFlag == (int)mUserStaffFlag.RegularEmployee ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.ContractWorker || entity.StaffFlag == (int)mUserStaffFlag.Outside);
                entities = result.ToList();
            }
            else if (isDirector && isRegularEmployee && !isNonRegularEmployee && isContractWorker && !isPartTimeWorker &&
                     !isOutside && isOthers)
            {
                // Keeps Director, RegularEmployee, ContractWorker and Others. This differs from
                // the previous branch only in swapping Outside for Others.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.Director || entity.StaffFlag == (int)mUserStaffFlag.RegularEmployee ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.ContractWorker || entity.StaffFlag == (int)mUserStaffFlag.Others);
                entities = result.ToList();
            }
            else if (isDirector && isRegularEmployee && !isNonRegularEmployee && isContractWorker && !isPartTimeWorker &&
                     !isOutside && !isOthers)
            {
                // Of the last five flags only isContractWorker is set, so three categories
                // survive.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.Director || entity.StaffFlag == (int)mUserStaffFlag.RegularEmployee ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.ContractWorker);
                entities = result.ToList();
            }
            else if (isDirector && isRegularEmployee && !isNonRegularEmployee && !isContractWorker && isPartTimeWorker &&
                     isOutside && isOthers)
            {
                // ContractWorker and NonRegularEmployee are cleared, and PartTimeWorker, Outside
                // and Others are set. A ContractWorker user is dropped even though most boxes are
                // checked.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.Director || entity.StaffFlag == (int)mUserStaffFlag.RegularEmployee ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.PartTimeWorker || entity.StaffFlag == (int)mUserStaffFlag.Outside ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.Others);
                entities = result.ToList();
            }
            else if (isDirector && isRegularEmployee && !isNonRegularEmployee && !isContractWorker && isPartTimeWorker &&
                     isOutside && !isOthers)
            {
                // Keeps Director, RegularEmployee, PartTimeWorker and Outside. Others,
                // ContractWorker and NonRegularEmployee users are dropped.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.Director || entity.StaffFlag == (int)mUserStaffFlag.RegularEmployee ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.PartTimeWorker || entity.StaffFlag == (int)mUserStaffFlag.Outside);
                entities = result.ToList();
            }
            else if (isDirector && isRegularEmployee && !isNonRegularEmployee && !isContractWorker && isPartTimeWorker &&
                     !isOutside && isOthers)
            {
                // Keeps Director, RegularEmployee, PartTimeWorker and Others.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.Director || entity.StaffFlag == (int)mUserStaffFlag.RegularEmployee ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.PartTimeWorker || entity.StaffFlag == (int)mUserStaffFlag.Others);
                entities = result.ToList();
            }
            else if (isDirector && isRegularEmployee && !isNonRegularEmployee && !isContractWorker && isPartTimeWorker &&
                     !isOutside && !isOthers)
            {
                // Director, RegularEmployee and PartTimeWorker are the only categories kept.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.Director || entity.StaffFlag == (int)mUserStaffFlag.RegularEmployee ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.PartTimeWorker);
                entities = result.ToList();
            }
            else if (isDirector && isRegularEmployee && !isNonRegularEmployee && !isContractWorker && !isPartTimeWorker &&
                     isOutside && isOthers)
            {
                // Only Outside and Others are set among the last five flags, so four categories
                // survive in all.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.Director || entity.StaffFlag == (int)mUserStaffFlag.RegularEmployee ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.Outside || entity.StaffFlag == (int)mUserStaffFlag.Others);
                entities = result.ToList();
            }
            else if (isDirector && isRegularEmployee && !isNonRegularEmployee && !isContractWorker && !isPartTimeWorker &&
                     isOutside && !isOthers)
            {
                // Three categories survive: Director, RegularEmployee and Outside.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.Director || entity.StaffFlag == (int)mUserStaffFlag.RegularEmployee ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.Outside);
                entities = result.ToList();
            }
            else if (isDirector && isRegularEmployee && !isNonRegularEmployee && !isContractWorker && !isPartTimeWorker &&
                     !isOutside && isOthers)
            {
                // Three categories survive: Director, RegularEmployee and Others.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.Director || entity.StaffFlag == (int)mUserStaffFlag.RegularEmployee ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.Others);
                entities = result.ToList();
            }
            else if (isDirector && isRegularEmployee && !isNonRegularEmployee && !isContractWorker && !isPartTimeWorker &&
                     !isOutside && !isOthers)
            {
                // Only isDirector and isRegularEmployee are set. From users flagged Director,
                // ContractWorker and Others, only the Director user survives. This closes the
                // block where Director and RegularEmployee are both checked.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.Director || entity.StaffFlag == (int)mUserStaffFlag.RegularEmployee);
                entities = result.ToList();
            }
            else if (isDirector && !isRegularEmployee && isNonRegularEmployee && isContractWorker && isPartTimeWorker &&
                     isOutside && isOthers)
            {
                // First branch with isRegularEmployee cleared and isDirector still set. A
                // RegularEmployee user is dropped while the other six categories pass, so this
                // mirrors the branch above where only NonRegularEmployee was cleared.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.Director || entity.StaffFlag == (int)mUserStaffFlag.NonRegularEmployee ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.ContractWorker || entity.StaffFlag == (int)mUserStaffFlag.PartTimeWorker ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.Outside || entity.StaffFlag == (int)mUserStaffFlag.Others);
                entities = result.ToList();
            } //正社以外
            else if (isDirector && !isRegularEmployee && isNonRegularEmployee && isContractWorker && isPartTimeWorker &&
                     isOutside && !isOthers)
            {
                // RegularEmployee and Others are cleared. The kept set is Director,
                // NonRegularEmployee, ContractWorker, PartTimeWorker and Outside.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.Director || entity.StaffFlag == (int)mUserStaffFlag.NonRegularEmployee ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.ContractWorker || entity.StaffFlag == (int)mUserStaffFlag.PartTimeWorker ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.Outside);
                entities = result.ToList();
            }
            else if (isDirector && !isRegularEmployee && isNonRegularEmployee && isContractWorker && isPartTimeWorker &&
                     !isOutside && isOthers)
            {
                // RegularEmployee and Outside are cleared, and the other five categories are kept.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.Director || entity.StaffFlag == (int)mUserStaffFlag.NonRegularEmployee ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.ContractWorker || entity.StaffFlag == (int)mUserStaffFlag.PartTimeWorker ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.Others);
                entities = result.ToList();
            }
            else if (isDirector && !isRegularEmployee && isNonRegularEmployee && isContractWorker && isPartTimeWorker &&
                     !isOutside && !isOthers)
            {
                // Keeps Director, NonRegularEmployee, ContractWorker and PartTimeWorker. Both
                // Outside and Others users are dropped.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.Director || entity.StaffFlag == (int)mUserStaffFlag.NonRegularEmployee ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.ContractWorker || entity.StaffFlag == (int)mUserStaffFlag.PartTimeWorker);
                entities = result.ToList();
            }
            else if (isDirector && !isRegularEmployee && isNonRegularEmployee && isContractWorker && !isPartTimeWorker &&
                     isOutside && isOthers)
            {
                // RegularEmployee and PartTimeWorker are cleared, while Outside and Others remain
                // selected.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.Director || entity.StaffFlag == (int)mUserStaffFlag.NonRegularEmployee ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.ContractWorker || entity.StaffFlag == (int)mUserStaffFlag.Outside ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.Others);
                entities = result.ToList();
            }
            else if (isDirector && !isRegularEmployee && isNonRegularEmployee && isContractWorker && !isPartTimeWorker &&
                     isOutside && !isOthers)
            {
                // Keeps Director, NonRegularEmployee, ContractWorker and Outside.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.Director || entity.StaffFlag == (int)mUserStaffFlag.NonRegularEmployee ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.ContractWorker || entity.StaffFlag == (int)mUserStaffFlag.Outside);
                entities = result.ToList();
            }
            else if (isDirector && !isRegularEmployee && isNonRegularEmployee && isContractWorker && !isPartTimeWorker &&
                     !isOutside && isOthers)
            {
                // Keeps Director, NonRegularEmployee, ContractWorker and Others.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.Director || entity.StaffFlag == (int)mUserStaffFlag.NonRegularEmployee ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.ContractWorker || entity.StaffFlag == (int)mUserStaffFlag.Others);
                entities = result.ToList();
            }
            else if (isDirector && !isRegularEmployee && isNonRegularEmployee && isContractWorker && !isPartTimeWorker &&
                     !isOutside && !isOthers)
            {
                // Three categories survive: Director, NonRegularEmployee and ContractWorker.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.Director || entity.StaffFlag == (int)mUserStaffFlag.NonRegularEmployee ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.ContractWorker);
                entities = result.ToList();
            }
            else if (isDirector && !isRegularEmployee && isNonRegularEmployee && !isContractWorker && isPartTimeWorker &&
                     isOutside && isOthers)
            {
                // ContractWorker is cleared along with RegularEmployee. The four remaining set
                // flags give five kept categories.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.Director || entity.StaffFlag == (int)mUserStaffFlag.NonRegularEmployee ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.PartTimeWorker || entity.StaffFlag == (int)mUserStaffFlag.Outside ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.Others);
                entities = result.ToList();
            }
            else if (isDirector && !isRegularEmployee && isNonRegularEmployee && !isContractWorker && isPartTimeWorker &&
                     isOutside && !isOthers)
            {
                // Keeps Director, NonRegularEmployee, PartTimeWorker and Outside.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.Director || entity.StaffFlag == (int)mUserStaffFlag.NonRegularEmployee ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.PartTimeWorker || entity.StaffFlag == (int)mUserStaffFlag.Outside);
                entities = result.ToList();
            }
            else if (isDirector && !isRegularEmployee && isNonRegularEmployee && !isContractWorker && isPartTimeWorker &&
                     !isOutside && isOthers)
            {
                // Keeps Director, NonRegularEmployee, PartTimeWorker and Others.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.Director || entity.StaffFlag == (int)mUserStaffFlag.NonRegularEmployee ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.PartTimeWorker || entity.StaffFlag == (int)mUserStaffFlag.Others);
                entities = result.ToList();
            }
            else if (isDirector && !isRegularEmployee && isNonRegularEmployee && !isContractWorker && isPartTimeWorker &&
                     !isOutside && !isOthers)
            {
                // Three categories survive: Director, NonRegularEmployee and PartTimeWorker.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.Director || entity.StaffFlag == (int)mUserStaffFlag.NonRegularEmployee ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.PartTimeWorker);
                entities = result.ToList();
            }
            else if (isDirector && !isRegularEmployee && isNonRegularEmployee && !isContractWorker && !isPartTimeWorker &&
                     isOutside && isOthers)
            {
                // Keeps Director, NonRegularEmployee, Outside and Others. ContractWorker,
                // PartTimeWorker and RegularEmployee users are dropped.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.Director || entity.StaffFlag == (int)mUserStaffFlag.NonRegularEmployee ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.Outside || entity.StaffFlag == (int)mUserStaffFlag.Others);
                entities = result.ToList();
            }
            else if (isDirector && !isRegularEmployee && isNonRegularEmployee && !isContractWorker && !isPartTimeWorker &&
                     isOutside && !isOthers)
            {
                // Three categories survive: Director, NonRegularEmployee and Outside.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.Director || entity.StaffFlag == (int)mUserStaffFlag.NonRegularEmployee ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.Outside);
                entities = result.ToList();
            }
            else if (isDirector && !isRegularEmployee && isNonRegularEmployee && !isContractWorker && !isPartTimeWorker &&
                     !isOutside && isOthers)
            {
                // Three categories survive: Director, NonRegularEmployee and Others.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.Director || entity.StaffFlag == (int)mUserStaffFlag.NonRegularEmployee ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.Others);
                entities = result.ToList();
            }
            else if (isDirector && !isRegularEmployee && isNonRegularEmployee && !isContractWorker && !isPartTimeWorker &&
                     !isOutside && !isOthers)
            {
                // Only Director and NonRegularEmployee are kept. This closes the 16 branches with
                // Director set, RegularEmployee cleared and NonRegularEmployee set.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.Director || entity.StaffFlag == (int)mUserStaffFlag.NonRegularEmployee);
                entities = result.ToList();
            }
            else if (isDirector && !isRegularEmployee && !isNonRegularEmployee && isContractWorker && isPartTimeWorker &&
                     isOutside && isOthers)
            {
                // Both employee flags after Director are cleared and the last four are set. This
                // is the first of 16 branches with isDirector true and the next two false.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.Director || entity.StaffFlag == (int)mUserStaffFlag.ContractWorker ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.PartTimeWorker || entity.StaffFlag == (int)mUserStaffFlag.Outside ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.Others);
                entities = result.ToList();
            } //正社準社員以外
            else if (isDirector && !isRegularEmployee && !isNonRegularEmployee && isContractWorker && isPartTimeWorker &&
                     isOutside && !isOthers)
            {
                // Keeps Director, ContractWorker, PartTimeWorker and Outside. Others users are
                // dropped.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.Director || entity.StaffFlag == (int)mUserStaffFlag.ContractWorker ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.PartTimeWorker || entity.StaffFlag == (int)mUserStaffFlag.Outside);
                entities = result.ToList();
            }
            else if (isDirector && !isRegularEmployee && !isNonRegularEmployee && isContractWorker && isPartTimeWorker &&
                     !isOutside && isOthers)
            {
                // Keeps Director, ContractWorker, PartTimeWorker and Others. Outside users are
                // dropped.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.Director || entity.StaffFlag == (int)mUserStaffFlag.ContractWorker ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.PartTimeWorker || entity.StaffFlag == (int)mUserStaffFlag.Others);
                entities = result.ToList();
            }
            else if (isDirector && !isRegularEmployee && !isNonRegularEmployee && isContractWorker && isPartTimeWorker &&
                     !isOutside && !isOthers)
            {
                // Three categories survive: Director, ContractWorker and PartTimeWorker.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.Director || entity.StaffFlag == (int)mUserStaffFlag.ContractWorker ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.PartTimeWorker);
                entities = result.ToList();
            }
            else if (isDirector && !isRegularEmployee && !isNonRegularEmployee && isContractWorker && !isPartTimeWorker &&
                     isOutside && isOthers)
            {
                // Keeps Director, ContractWorker, Outside and Others.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.Director || entity.StaffFlag == (int)mUserStaffFlag.ContractWorker ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.Outside || entity.StaffFlag == (int)mUserStaffFlag.Others);
                entities = result.ToList();
            }
            else if (isDirector && !isRegularEmployee && !isNonRegularEmployee && isContractWorker && !isPartTimeWorker &&
                     isOutside && !isOthers)
            {
                // Three categories survive: Director, ContractWorker and Outside.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.Director || entity.StaffFlag == (int)mUserStaffFlag.ContractWorker ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.Outside);
                entities = result.ToList();
            }
            else if (isDirector && !isRegularEmployee && !isNonRegularEmployee && isContractWorker && !isPartTimeWorker &&
                     !isOutside && isOthers)
            {
                // Three categories survive: Director, ContractWorker and Others.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.Director || entity.StaffFlag == (int)mUserStaffFlag.ContractWorker ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.Others);
                entities = result.ToList();
            }
            else if (isDirector && !isRegularEmployee && !isNonRegularEmployee && isContractWorker && !isPartTimeWorker &&
                     !isOutside && !isOthers)
            {
                // Only Director and ContractWorker are checked. From users flagged ContractWorker,
                // PartTimeWorker and RegularEmployee, only the ContractWorker user is left.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.Director || entity.StaffFlag == (int)mUserStaffFlag.ContractWorker);
                entities = result.ToList();
            }
            else if (isDirector && !isRegularEmployee && !isNonRegularEmployee && !isContractWorker && isPartTimeWorker &&
                     isOutside && isOthers)
            {
                // Keeps Director, PartTimeWorker, Outside and Others. ContractWorker is now
                // cleared as well.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.Director || entity.StaffFlag == (int)mUserStaffFlag.PartTimeWorker ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.Outside || entity.StaffFlag == (int)mUserStaffFlag.Others);
                entities = result.ToList();
            }
            else if (isDirector && !isRegularEmployee && !isNonRegularEmployee && !isContractWorker && isPartTimeWorker &&
                     isOutside && !isOthers)
            {
                // Three categories survive: Director, PartTimeWorker and Outside.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.Director || entity.StaffFlag == (int)mUserStaffFlag.PartTimeWorker ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.Outside);
                entities = result.ToList();
            }
            else if (isDirector && !isRegularEmployee && !isNonRegularEmployee && !isContractWorker && isPartTimeWorker &&
                     !isOutside && isOthers)
            {
                // Three categories survive: Director, PartTimeWorker and Others.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.Director || entity.StaffFlag == (int)mUserStaffFlag.PartTimeWorker ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.Others);
                entities = result.ToList();
            }
            else if (isDirector && !isRegularEmployee && !isNonRegularEmployee && !isContractWorker && isPartTimeWorker &&
                     !isOutside && !isOthers)
            {
                // Only Director and PartTimeWorker users survive.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.Director || entity.StaffFlag == (int)mUserStaffFlag.PartTimeWorker);
                entities = result.ToList();
            }
            else if (isDirector && !isRegularEmployee && !isNonRegularEmployee && !isContractWorker && !isPartTimeWorker &&
                     isOutside && isOthers)
            {
                // Three categories survive: Director, Outside and Others.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.Director || entity.StaffFlag == (int)mUserStaffFlag.Outside ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.Others);
                entities = result.ToList();
            }
            else if (isDirector && !isRegularEmployee && !isNonRegularEmployee && !isContractWorker && !isPartTimeWorker &&
                     isOutside && !isOthers)
            {
                // Only Director and Outside users survive.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.Director || entity.StaffFlag == (int)mUserStaffFlag.Outside);
                entities = result.ToList();
            }
            else if (isDirector && !isRegularEmployee && !isNonRegularEmployee && !isContractWorker && !isPartTimeWorker &&
                     !isOutside && isOthers)
            {
                // Only isDirector and isOthers are set, so of users flagged Director, Others and
                // Outside, the Director and Others users remain.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.Director ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.Others);
                entities = result.ToList();
            }
            else if (isDirector && !isRegularEmployee && !isNonRegularEmployee && !isContractWorker && !isPartTimeWorker &&
                     !isOutside && !isOthers)
            {
                // Only isDirector is set, so the result holds just Director users, or is empty if
                // none passed the text filters. This is the last of the 64 branches with Director
                // checked.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.Director);
                entities = result.ToList();
            }
            //取締役以外
            else if (!isDirector && isRegularEmployee && isNonRegularEmployee && isContractWorker && isPartTimeWorker &&
                     isOutside && isOthers)
            {
                // From here isDirector is false and the pattern restarts for the other six flags.
                // Only 63 of their 64 combinations get their own branch, because the all-false one
                // is left to the final else. In this branch only Director users are dropped.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.RegularEmployee || entity.StaffFlag == (int)mUserStaffFlag.NonRegularEmployee ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.ContractWorker || entity.StaffFlag == (int)mUserStaffFlag.PartTimeWorker ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.Outside || entity.StaffFlag == (int)mUserStaffFlag.Others);
                entities = result.ToList();
            }
            else if (!isDirector && isRegularEmployee && isNonRegularEmployee && isContractWorker && isPartTimeWorker &&
                     isOutside && !isOthers)
            {
                // Director and Others are cleared. The kept set is RegularEmployee,
                // NonRegularEmployee, ContractWorker, PartTimeWorker and Outside.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.RegularEmployee || entity.StaffFlag == (int)mUserStaffFlag.NonRegularEmployee ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.ContractWorker || entity.StaffFlag == (int)mUserStaffFlag.PartTimeWorker ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.Outside);
                entities = result.ToList();
            }
            else if (!isDirector && isRegularEmployee && isNonRegularEmployee && isContractWorker && isPartTimeWorker &&
                     !isOutside && isOthers)
            {
                // Director and Outside are cleared, and the other five categories are kept.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.RegularEmployee || entity.StaffFlag == (int)mUserStaffFlag.NonRegularEmployee ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.ContractWorker || entity.StaffFlag == (int)mUserStaffFlag.PartTimeWorker ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.Others);
                entities = result.ToList();
            }
            else if (!isDirector && isRegularEmployee && isNonRegularEmployee && isContractWorker && isPartTimeWorker &&
                     !isOutside && !isOthers)
            {
                // Keeps RegularEmployee, NonRegularEmployee, ContractWorker and PartTimeWorker.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.RegularEmployee || entity.StaffFlag == (int)mUserStaffFlag.NonRegularEmployee ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.ContractWorker || entity.StaffFlag == (int)mUserStaffFlag.PartTimeWorker);
                entities = result.ToList();
            }
            else if (!isDirector && isRegularEmployee && isNonRegularEmployee && isContractWorker && !isPartTimeWorker &&
                     isOutside && isOthers)
            {
                // Director and PartTimeWorker are cleared. Outside and Others are kept along with
                // three employee categories.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.RegularEmployee || entity.StaffFlag == (int)mUserStaffFlag.NonRegularEmployee ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.ContractWorker || entity.StaffFlag == (int)mUserStaffFlag.Outside ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.Others);
                entities = result.ToList();
            }
            else if (!isDirector && isRegularEmployee && isNonRegularEmployee && isContractWorker && !isPartTimeWorker &&
                     isOutside && !isOthers)
            {
                // Keeps RegularEmployee, NonRegularEmployee, ContractWorker and Outside.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.RegularEmployee || entity.StaffFlag == (int)mUserStaffFlag.NonRegularEmployee ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.ContractWorker || entity.StaffFlag == (int)mUserStaffFlag.Outside);
                entities = result.ToList();
            }
            else if (!isDirector && isRegularEmployee && isNonRegularEmployee && isContractWorker && !isPartTimeWorker &&
                     !isOutside && isOthers)
            {
                // Keeps RegularEmployee, NonRegularEmployee, ContractWorker and Others.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.RegularEmployee || entity.StaffFlag == (int)mUserStaffFlag.NonRegularEmployee ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.ContractWorker || entity.StaffFlag == (int)mUserStaffFlag.Others);
                entities = result.ToList();
            }
            else if (!isDirector && isRegularEmployee && isNonRegularEmployee && isContractWorker && !isPartTimeWorker &&
                     !isOutside && !isOthers)
            {
                // Three categories survive: RegularEmployee, NonRegularEmployee and
                // ContractWorker.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.RegularEmployee || entity.StaffFlag == (int)mUserStaffFlag.NonRegularEmployee ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.ContractWorker);
                entities = result.ToList();
            }
            else if (!isDirector && isRegularEmployee && isNonRegularEmployee && !isContractWorker && isPartTimeWorker &&
                     isOutside && isOthers)
            {
                // Director and ContractWorker are cleared. Five categories are kept, including
                // PartTimeWorker, Outside and Others.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.RegularEmployee || entity.StaffFlag == (int)mUserStaffFlag.NonRegularEmployee ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.PartTimeWorker || entity.StaffFlag == (int)mUserStaffFlag.Outside ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.Others);
                entities = result.ToList();
            }
            else if (!isDirector && isRegularEmployee && isNonRegularEmployee && !isContractWorker && isPartTimeWorker &&
                     isOutside && !isOthers)
            {
                // Keeps RegularEmployee, NonRegularEmployee, PartTimeWorker and Outside.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.RegularEmployee || entity.StaffFlag == (int)mUserStaffFlag.NonRegularEmployee ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.PartTimeWorker || entity.StaffFlag == (int)mUserStaffFlag.Outside);
                entities = result.ToList();
            }
            else if (!isDirector && isRegularEmployee && isNonRegularEmployee && !isContractWorker && isPartTimeWorker &&
                     !isOutside && isOthers)
            {
                // Keeps RegularEmployee, NonRegularEmployee, PartTimeWorker and Others.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.RegularEmployee || entity.StaffFlag == (int)mUserStaffFlag.NonRegularEmployee ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.PartTimeWorker || entity.StaffFlag == (int)mUserStaffFlag.Others);
                entities = result.ToList();
            }
            else if (!isDirector && isRegularEmployee && isNonRegularEmployee && !isContractWorker && isPartTimeWorker &&
                     !isOutside && !isOthers)
            {
                // Three categories survive: RegularEmployee, NonRegularEmployee and
                // PartTimeWorker.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.RegularEmployee || entity.StaffFlag == (int)mUserStaffFlag.NonRegularEmployee ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.PartTimeWorker);
                entities = result.ToList();
            }
            else if (!isDirector && isRegularEmployee && isNonRegularEmployee && !isContractWorker && !isPartTimeWorker &&
                     isOutside && isOthers)
            {
                // Keeps RegularEmployee, NonRegularEmployee, Outside and Others.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.RegularEmployee || entity.StaffFlag == (int)mUserStaffFlag.NonRegularEmployee ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.Outside || entity.StaffFlag == (int)mUserStaffFlag.Others);
                entities = result.ToList();
            }
            else if (!isDirector && isRegularEmployee && isNonRegularEmployee && !isContractWorker && !isPartTimeWorker &&
                     isOutside && !isOthers)
            {
                // Three categories survive: RegularEmployee, NonRegularEmployee and Outside.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.RegularEmployee || entity.StaffFlag == (int)mUserStaffFlag.NonRegularEmployee ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.Outside);
                entities = result.ToList();
            }
            else if (!isDirector && isRegularEmployee && isNonRegularEmployee && !isContractWorker && !isPartTimeWorker &&
                     !isOutside && isOthers)
            {
                // Three categories survive: RegularEmployee, NonRegularEmployee and Others.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.RegularEmployee || entity.StaffFlag == (int)mUserStaffFlag.NonRegularEmployee ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.Others);
                entities = result.ToList();
            }
            else if (!isDirector && isRegularEmployee && isNonRegularEmployee && !isContractWorker && !isPartTimeWorker &&
                     !isOutside && !isOthers)
            {
                // Only the two employee flags are set. A Director user is dropped here even though
                // Director comes first in the chain.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.RegularEmployee ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.NonRegularEmployee);
                entities = result.ToList();
            }
            else if (!isDirector && isRegularEmployee && !isNonRegularEmployee && isContractWorker && isPartTimeWorker &&
                     isOutside && isOthers)
            {
                // isDirector and isNonRegularEmployee are false and the rest are true, so five
                // categories are kept.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.RegularEmployee || entity.StaffFlag == (int)mUserStaffFlag.ContractWorker ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.PartTimeWorker || entity.StaffFlag == (int)mUserStaffFlag.Outside ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.Others);
                entities = result.ToList();
            }
            else if (!isDirector && isRegularEmployee && !isNonRegularEmployee && isContractWorker && isPartTimeWorker &&
                     isOutside && !isOthers)
            {
                // Keeps RegularEmployee, ContractWorker, PartTimeWorker and Outside.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.RegularEmployee || entity.StaffFlag == (int)mUserStaffFlag.ContractWorker ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.PartTimeWorker || entity.StaffFlag == (int)mUserStaffFlag.Outside);
                entities = result.ToList();
            }
            else if (!isDirector && isRegularEmployee && !isNonRegularEmployee && isContractWorker && isPartTimeWorker &&
                     !isOutside && isOthers)
            {
                // Keeps RegularEmployee, ContractWorker, PartTimeWorker and Others.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.RegularEmployee || entity.StaffFlag == (int)mUserStaffFlag.ContractWorker ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.PartTimeWorker || entity.StaffFlag == (int)mUserStaffFlag.Others);
                entities = result.ToList();
            }
            else if (!isDirector && isRegularEmployee && !isNonRegularEmployee && isContractWorker && isPartTimeWorker &&
                     !isOutside && !isOthers)
            {
                // Three categories survive: RegularEmployee, ContractWorker and PartTimeWorker.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.RegularEmployee || entity.StaffFlag == (int)mUserStaffFlag.ContractWorker ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.PartTimeWorker);
                entities = result.ToList();
            }
            else if (!isDirector && isRegularEmployee && !isNonRegularEmployee && isContractWorker && !isPartTimeWorker &&
                     isOutside && isOthers)
            {
                // Keeps RegularEmployee, ContractWorker, Outside and Others.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.RegularEmployee || entity.StaffFlag == (int)mUserStaffFlag.ContractWorker ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.Outside || entity.StaffFlag == (int)mUserStaffFlag.Others);
                entities = result.ToList();
            }
            else if (!isDirector && isRegularEmployee && !isNonRegularEmployee && isContractWorker && !isPartTimeWorker &&
                     isOutside && !isOthers)
            {
                // Three categories survive: RegularEmployee, ContractWorker and Outside.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.RegularEmployee || entity.StaffFlag == (int)mUserStaffFlag.ContractWorker ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.Outside);
                entities = result.ToList();
            }
            else if (!isDirector && isRegularEmployee && !isNonRegularEmployee && isContractWorker && !isPartTimeWorker &&
                     !isOutside && isOthers)
            {
                // Three categories survive: RegularEmployee, ContractWorker and Others.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.RegularEmployee || entity.StaffFlag == (int)mUserStaffFlag.ContractWorker ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.Others);
                entities = result.ToList();
            }
            else if (!isDirector && isRegularEmployee && !isNonRegularEmployee && isContractWorker && !isPartTimeWorker &&
                     !isOutside && !isOthers)
            {
                // Only RegularEmployee and ContractWorker users survive.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.RegularEmployee || entity.StaffFlag == (int)mUserStaffFlag.ContractWorker);
                entities = result.ToList();
            }
            else if (!isDirector && isRegularEmployee && !isNonRegularEmployee && !isContractWorker && isPartTimeWorker &&
                     isOutside && isOthers)
            {
                // Keeps RegularEmployee, PartTimeWorker, Outside and Others.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.RegularEmployee || entity.StaffFlag == (int)mUserStaffFlag.PartTimeWorker ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.Outside || entity.StaffFlag == (int)mUserStaffFlag.Others);
                entities = result.ToList();
            }
            else if (!isDirector && isRegularEmployee && !isNonRegularEmployee && !isContractWorker && isPartTimeWorker &&
                     isOutside && !isOthers)
            {
                // Three categories survive: RegularEmployee, PartTimeWorker and Outside.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.RegularEmployee || entity.StaffFlag == (int)mUserStaffFlag.PartTimeWorker ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.Outside);
                entities = result.ToList();
            }
            else if (!isDirector && isRegularEmployee && !isNonRegularEmployee && !isContractWorker && isPartTimeWorker &&
                     !isOutside && isOthers)
            {
                // Three categories survive: RegularEmployee, PartTimeWorker and Others.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.RegularEmployee || entity.StaffFlag == (int)mUserStaffFlag.PartTimeWorker ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.Others);
                entities = result.ToList();
            }
            else if (!isDirector && isRegularEmployee && !isNonRegularEmployee && !isContractWorker && isPartTimeWorker &&
                     !isOutside && !isOthers)
            {
                // Only RegularEmployee and PartTimeWorker users survive.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.RegularEmployee || entity.StaffFlag == (int)mUserStaffFlag.PartTimeWorker);
                entities = result.ToList();
            }
            else if (!isDirector && isRegularEmployee && !isNonRegularEmployee && !isContractWorker && !isPartTimeWorker &&
                     isOutside && isOthers)
            {
                // Three categories survive: RegularEmployee, Outside and Others.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.RegularEmployee || entity.StaffFlag == (int)mUserStaffFlag.Outside ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.Others);
                entities = result.ToList();
            }
            else if (!isDirector && isRegularEmployee && !isNonRegularEmployee && !isContractWorker && !isPartTimeWorker &&
                     isOutside && !isOthers)
            {
                // Only RegularEmployee and Outside users survive.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.RegularEmployee || entity.StaffFlag == (int)mUserStaffFlag.Outside);
                entities = result.ToList();
            }
            else if (!isDirector && isRegularEmployee && !isNonRegularEmployee && !isContractWorker && !isPartTimeWorker &&
                     !isOutside && isOthers)
            {
                // Only RegularEmployee and Others users survive.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.RegularEmployee || entity.StaffFlag == (int)mUserStaffFlag.Others);
                entities = result.ToList();
            }
            else if (!isDirector && isRegularEmployee && !isNonRegularEmployee && !isContractWorker && !isPartTimeWorker &&
                     !isOutside && !isOthers)
            {
                // Only isRegularEmployee is set, so the result is just RegularEmployee users. For
                // example, three Director users and one RegularEmployee user reduce to that one
                // user.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.RegularEmployee);
                entities = result.ToList();
            }
            else if (!isDirector && !isRegularEmployee && isNonRegularEmployee && isContractWorker && isPartTimeWorker &&
                     isOutside && isOthers)
            {
                // Director and RegularEmployee are both cleared. The five later categories are
                // kept, starting the third block of 16 without Director.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.NonRegularEmployee || entity.StaffFlag == (int)mUserStaffFlag.ContractWorker ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.PartTimeWorker || entity.StaffFlag == (int)mUserStaffFlag.Outside ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.Others);
                entities = result.ToList();
            }
            else if (!isDirector && !isRegularEmployee && isNonRegularEmployee && isContractWorker && isPartTimeWorker &&
                     isOutside && !isOthers)
            {
                // Keeps NonRegularEmployee, ContractWorker, PartTimeWorker and Outside.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.NonRegularEmployee || entity.StaffFlag == (int)mUserStaffFlag.ContractWorker ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.PartTimeWorker || entity.StaffFlag == (int)mUserStaffFlag.Outside);
                entities = result.ToList();
            }
            else if (!isDirector && !isRegularEmployee && isNonRegularEmployee && isContractWorker && isPartTimeWorker &&
                     !isOutside && isOthers)
            {
                // Keeps NonRegularEmployee, ContractWorker, PartTimeWorker and Others.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.NonRegularEmployee || entity.StaffFlag == (int)mUserStaffFlag.ContractWorker ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.PartTimeWorker || entity.StaffFlag == (int)mUserStaffFlag.Others);
                entities = result.ToList();
            }
            else if (!isDirector && !isRegularEmployee && isNonRegularEmployee && isContractWorker && isPartTimeWorker &&
                     !isOutside && !isOthers)
            {
                // Three categories survive: NonRegularEmployee, ContractWorker and PartTimeWorker.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.NonRegularEmployee || entity.StaffFlag == (int)mUserStaffFlag.ContractWorker ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.PartTimeWorker);
                entities = result.ToList();
            }
            else if (!isDirector && !isRegularEmployee && isNonRegularEmployee && isContractWorker && !isPartTimeWorker &&
                     isOutside && isOthers)
            {
                // Keeps NonRegularEmployee, ContractWorker, Outside and Others.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.NonRegularEmployee || entity.StaffFlag == (int)mUserStaffFlag.ContractWorker ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.Outside || entity.StaffFlag == (int)mUserStaffFlag.Others);
                entities = result.ToList();
            }
            else if (!isDirector && !isRegularEmployee && isNonRegularEmployee && isContractWorker && !isPartTimeWorker &&
                     isOutside && !isOthers)
            {
                // Three categories survive: NonRegularEmployee, ContractWorker and Outside.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.NonRegularEmployee || entity.StaffFlag == (int)mUserStaffFlag.ContractWorker ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.Outside);
                entities = result.ToList();
            }
            else if (!isDirector && !isRegularEmployee && isNonRegularEmployee && isContractWorker && !isPartTimeWorker &&
                     !isOutside && isOthers)
            {
                // Three categories survive: NonRegularEmployee, ContractWorker and Others.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.NonRegularEmployee || entity.StaffFlag == (int)mUserStaffFlag.ContractWorker ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.Others);
                entities = result.ToList();
            }
            else if (!isDirector && !isRegularEmployee && isNonRegularEmployee && isContractWorker && !isPartTimeWorker &&
                     !isOutside && !isOthers)
            {
                // Only NonRegularEmployee and ContractWorker users survive.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.NonRegularEmployee ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.ContractWorker);
                entities = result.ToList();
            }
            else if (!isDirector && !isRegularEmployee && isNonRegularEmployee && !isContractWorker && isPartTimeWorker &&
                     isOutside && isOthers)
            {
                // Keeps NonRegularEmployee, PartTimeWorker, Outside and Others.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.NonRegularEmployee || entity.StaffFlag == (int)mUserStaffFlag.PartTimeWorker ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.Outside || entity.StaffFlag == (int)mUserStaffFlag.Others);
                entities = result.ToList();
            }
            else if (!isDirector && !isRegularEmployee && isNonRegularEmployee && !isContractWorker && isPartTimeWorker &&
                     isOutside && !isOthers)
            {
                // Three categories survive: NonRegularEmployee, PartTimeWorker and Outside.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.NonRegularEmployee ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.PartTimeWorker ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.Outside);
                entities = result.ToList();
            }
            else if (!isDirector && !isRegularEmployee && isNonRegularEmployee && !isContractWorker && isPartTimeWorker &&
                     !isOutside && isOthers)
            {
                // Three categories survive: NonRegularEmployee, PartTimeWorker and Others.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.NonRegularEmployee ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.PartTimeWorker ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.Others);
                entities = result.ToList();
            }
            else if (!isDirector && !isRegularEmployee && isNonRegularEmployee && !isContractWorker && isPartTimeWorker &&
                     !isOutside && !isOthers)
            {
                // Only NonRegularEmployee and PartTimeWorker users survive.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.NonRegularEmployee ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.PartTimeWorker);
                entities = result.ToList();
            }
            else if (!isDirector && !isRegularEmployee && isNonRegularEmployee && !isContractWorker && !isPartTimeWorker &&
                     isOutside && isOthers)
            {
                // Three categories survive: NonRegularEmployee, Outside and Others.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.NonRegularEmployee || entity.StaffFlag == (int)mUserStaffFlag.Outside ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.Others);
                entities = result.ToList();
            }
            else if (!isDirector && !isRegularEmployee && isNonRegularEmployee && !isContractWorker && !isPartTimeWorker &&
                     isOutside && !isOthers)
            {
                // Only NonRegularEmployee and Outside users survive.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.NonRegularEmployee ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.Outside);
                entities = result.ToList();
            }
            else if (!isDirector && !isRegularEmployee && isNonRegularEmployee && !isContractWorker && !isPartTimeWorker &&
                     !isOutside && isOthers)
            {
                // Only NonRegularEmployee and Others users survive.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.NonRegularEmployee ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.Others);
                entities = result.ToList();
            }
            else if (!isDirector && !isRegularEmployee && isNonRegularEmployee && !isContractWorker && !isPartTimeWorker &&
                     !isOutside && !isOthers)
            {
                // Only isNonRegularEmployee is set, so only users in that one category remain.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.NonRegularEmployee);
                entities = result.ToList();
            }
            else if (!isDirector && !isRegularEmployee && !isNonRegularEmployee && isContractWorker && isPartTimeWorker &&
                     isOutside && isOthers)
            {
                // The first three flags are cleared and the last four set. This block holds the
                // final 16 combinations, but only 15 have their own branch.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.ContractWorker || entity.StaffFlag == (int)mUserStaffFlag.PartTimeWorker ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.Outside || entity.StaffFlag == (int)mUserStaffFlag.Others);
                entities = result.ToList();
            }
            else if (!isDirector && !isRegularEmployee && !isNonRegularEmployee && isContractWorker && isPartTimeWorker &&
                     isOutside && !isOthers)
            {
                // Keeps ContractWorker, PartTimeWorker and Outside.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.ContractWorker || entity.StaffFlag == (int)mUserStaffFlag.PartTimeWorker ||
                                                     entity.StaffFlag == (int)mUserStaffFlag.Outside);
                entities = result.ToList();
            }
            else if (!isDirector && !isRegularEmployee && !isNonRegularEmployee && isContractWorker && isPartTimeWorker &&
                     !isOutside && isOthers)
            {
                // Keeps ContractWorker, PartTimeWorker and Others.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.ContractWorker || entity.StaffFlag == (int)mUserStaffFlag.PartTimeWorker ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.Others);
                entities = result.ToList();
            }
            else if (!isDirector && !isRegularEmployee && !isNonRegularEmployee && isContractWorker && isPartTimeWorker &&
                     !isOutside && !isOthers)
            {
                // Only ContractWorker and PartTimeWorker users survive.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.ContractWorker || entity.StaffFlag == (int)mUserStaffFlag.PartTimeWorker);
                entities = result.ToList();
            }
            else if (!isDirector && !isRegularEmployee && !isNonRegularEmployee && isContractWorker && !isPartTimeWorker &&
                     isOutside && isOthers)
            {
                // Keeps ContractWorker, Outside and Others.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.ContractWorker || entity.StaffFlag == (int)mUserStaffFlag.Outside ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.Others);
                entities = result.ToList();
            }
            else if (!isDirector && !isRegularEmployee && !isNonRegularEmployee && isContractWorker && !isPartTimeWorker &&
                     isOutside && !isOthers)
            {
                // Only ContractWorker and Outside users survive.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.ContractWorker || entity.StaffFlag == (int)mUserStaffFlag.Outside);
                entities = result.ToList();
            }
            else if (!isDirector && !isRegularEmployee && !isNonRegularEmployee && isContractWorker && !isPartTimeWorker &&
                     !isOutside && isOthers)
            {
                // Only ContractWorker and Others users survive.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.ContractWorker || entity.StaffFlag == (int)mUserStaffFlag.Others);
                entities = result.ToList();
            }
            else if (!isDirector && !isRegularEmployee && !isNonRegularEmployee && isContractWorker && !isPartTimeWorker &&
                     !isOutside && !isOthers)
            {
                // Only ContractWorker users survive.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.ContractWorker);
                entities = result.ToList();
            }
            else if (!isDirector && !isRegularEmployee && !isNonRegularEmployee && !isContractWorker && isPartTimeWorker &&
                     isOutside && isOthers)
            {
                // Keeps PartTimeWorker, Outside and Others.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.PartTimeWorker || entity.StaffFlag == (int)mUserStaffFlag.Outside ||
                                                      entity.StaffFlag == (int)mUserStaffFlag.Others);
                entities = result.ToList();
            }
            else if (!isDirector && !isRegularEmployee && !isNonRegularEmployee && !isContractWorker && isPartTimeWorker &&
                     isOutside && !isOthers)
            {
                // Only PartTimeWorker and Outside users survive.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.PartTimeWorker || entity.StaffFlag == (int)mUserStaffFlag.Outside);
                entities = result.ToList();
            }
            else if (!isDirector && !isRegularEmployee && !isNonRegularEmployee && !isContractWorker && isPartTimeWorker &&
                     !isOutside && isOthers)
            {
                // Only PartTimeWorker and Others users survive.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.PartTimeWorker || entity.StaffFlag == (int)mUserStaffFlag.Others);
                entities = result.ToList();
            }
            else if (!isDirector && !isRegularEmployee && !isNonRegularEmployee && !isContractWorker && isPartTimeWorker &&
                     !isOutside && !isOthers)
            {
                // Only PartTimeWorker users survive.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.PartTimeWorker);
                entities = result.ToList();
            }
            else if (!isDirector && !isRegularEmployee && !isNonRegularEmployee && !isContractWorker && !isPartTimeWorker &&
                     isOutside && isOthers)
            {
                // Only Outside and Others users survive.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.Outside || entity.StaffFlag == (int)mUserStaffFlag.Others);
                entities = result.ToList();
            }
            else if (!isDirector && !isRegularEmployee && !isNonRegularEmployee && !isContractWorker && !isPartTimeWorker &&
                     isOutside && !isOthers)
            {
                // Only Outside users survive.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.Outside);
                entities = result.ToList();
            }
            else if (!isDirector && !isRegularEmployee && !isNonRegularEmployee && !isContractWorker && !isPartTimeWorker &&
                     !isOutside && isOthers)
            {
                // Only isOthers is set, so only Others users survive. This is the last explicit
                // combination; the one left, with every flag false, falls to the else.
                var result = entities.Where(entity => entity.StaffFlag == (int)mUserStaffFlag.Others);
                entities = result.ToList();
            }
            else
            {
                // This branch is reached only when all seven flags are false, because every other
                // combination has its own branch above. An entity is removed only if its StaffFlag
                // equals all seven cast members at once, which requires those members to share one
                // value. If their values differ, no StaffFlag passes that test, and the list comes
                // through unchanged, as in the all-checked case.
                var result = entities.Where(entity => !(entity.StaffFlag == (int)mUserStaffFlag.Director && entity.StaffFlag == (int)mUserStaffFlag.RegularEmployee &&
                                                        entity.StaffFlag == (int)mUserStaffFlag.NonRegularEmployee && entity.StaffFlag == (int)mUserStaffFlag.ContractWorker &&
                                                        entity.StaffFlag == (int)mUserStaffFlag.PartTimeWorker && entity.StaffFlag == (int)mUserStaffFlag.Outside &&
                                                        entity.StaffFlag == (int)mUserStaffFlag.Others));
                // Even when nothing is removed, ToList still returns a new list, so the caller
                // gets a different object from the one passed in.
                entities = result.ToList();
            }

            // Returns the working list. It is a new list if any text filter or category branch
            // ran. It is the same list object that was passed in only when all four text filters
            // were empty and all seven flags were true, and in that case a null input is returned
            // as null instead of throwing.
            return entities;
        }

        #endregion
    }
}
