/*
 * Reads a file's access control list and reduces it to at most one rule for each of three
 * identities: the file's owner, BUILTIN\Users and BUILTIN\Administrators. Both constructors do the
 * same work, one from a path and one from a scanner entry, whose FullPath is used and which is
 * kept in FusionEntry. SetPriority sets a Priority level from the first identity that has a rule,
 * in owner, Users, Administrators order. Equals treats two files as alike when the first identity
 * present on both carries the same allow or deny type and the same rights.
 */
using FileSystemScanner = AbMft.FileSystemScanner;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace FusionLogic.Models
{
    public class FusionFileSecurity
    {
        /// <summary>
        /// Null when built from a path; the scanner entry when built from one.
        /// </summary>
        public FileSystemScanner.FileEntry FusionEntry { get; set; }

        /// <summary>
        /// Owner account name as translated to NTAccount, in DOMAIN\name form, used to pick the
        /// owner's rule.
        /// </summary>
        public string Owner { get; set; }

        /// <summary>
        /// Filled from the rule whose identity equals Owner, not from the account running the code.
        /// </summary>
        public FileSystemAccessRule CurrentUserAccessRule { get; set; }

        public FileSystemAccessRule UserAccessRule { get; set; }

        public FileSystemAccessRule AdminAccessRule { get; set; }

        /// <summary>
        /// Keeps its default value unless SetPriority or the NotSet branch assigns it, so a
        /// selected Deny rule leaves it unassigned.
        /// </summary>
        public FileAccessPriority Priority { get; set; }

        public AuthorizationRuleCollection AclCollection { get; set; }

        public FusionFileSecurity(string filePath)
        {
            this.FusionEntry = null;
            // Exceptions from reading the ACL, such as for a missing or inaccessible file, are not
            // caught here and reach the caller.
            FileSecurity fileSecurity = File.GetAccessControl(filePath);
            // The two true arguments include both explicit and inherited rules, and
            // typeof(NTAccount) turns identities into account names so they can be compared with
            // the strings below.
            AclCollection = fileSecurity.GetAccessRules(true, true, typeof(NTAccount));
            Owner = fileSecurity.GetOwner(typeof(NTAccount)).ToString();

            // Deny and Allow rules are both collected, since only the identity decides the slot.
            // The owner test comes first, so if the owner is BUILTIN\Administrators its rules fill
            // CurrentUserAccessRule and AdminAccessRule stays empty.
            foreach (FileSystemAccessRule rule in AclCollection)
            {
                if (rule.IdentityReference.Value.Equals(Owner, System.StringComparison.OrdinalIgnoreCase))
                {
                    // Each slot keeps the first rule seen and replaces it only when it holds an
                    // inherited rule and an explicit one arrives; among rules of equal inheritance
                    // the first wins. For example, an inherited Read, then an explicit Modify,
                    // then an explicit FullControl leaves the explicit Modify.
                    if (CurrentUserAccessRule != null)
                    {
                        if (CurrentUserAccessRule.IsInherited && !rule.IsInherited)
                        {
                            CurrentUserAccessRule = rule;
                        }
                    }
                    else
                    {
                        CurrentUserAccessRule = rule;
                    }

                }
                else if (rule.IdentityReference.Value.Equals("BUILTIN\\Users"))
                {
                    if (UserAccessRule != null)
                    {
                        if (UserAccessRule.IsInherited && !rule.IsInherited)
                        {
                            UserAccessRule = rule;
                        }
                    }
                    else
                    {
                        UserAccessRule = rule;
                    }
                }
                else if (rule.IdentityReference.Value.Equals("BUILTIN\\Administrators", System.StringComparison.OrdinalIgnoreCase))
                {
                    if (AdminAccessRule != null)
                    {
                        if (AdminAccessRule.IsInherited && !rule.IsInherited)
                        {
                            AdminAccessRule = rule;
                        }
                    }
                    else
                    {
                        AdminAccessRule = rule;
                    }
                }
            }

            // Only one rule decides Priority: the owner's if present, else the Users rule, else
            // the Administrators rule. A weak owner rule therefore still wins over a Users
            // FullControl rule.
            if (CurrentUserAccessRule != null)
            {
                SetPriority(CurrentUserAccessRule, FileAccessRole.CurrentUser);
            }
            else if (UserAccessRule != null)
            {
                SetPriority(UserAccessRule, FileAccessRole.User);
            }
            else if (AdminAccessRule != null)
            {
                SetPriority(AdminAccessRule, FileAccessRole.Administrator);
            }
            else
            {
                // None of the three identities has a rule.
                Priority = FileAccessPriority.NotSet;
            }
        }

        /// <summary>
        /// Repeats the steps of the path constructor, reading entry.FullPath and keeping the entry
        /// in FusionEntry.
        /// </summary>
        public FusionFileSecurity(FileSystemScanner.FileEntry entry)
        {
            FusionEntry = entry;
            FileSecurity fileSecurity = File.GetAccessControl(entry.FullPath);
            AclCollection = fileSecurity.GetAccessRules(true, true, typeof(NTAccount));
            Owner = fileSecurity.GetOwner(typeof(NTAccount)).ToString();
            foreach (FileSystemAccessRule rule in AclCollection)
            {
                if (rule.IdentityReference.Value.Equals(Owner, System.StringComparison.OrdinalIgnoreCase))
                {
                    if (CurrentUserAccessRule != null)
                    {
                        if (CurrentUserAccessRule.IsInherited && !rule.IsInherited)
                        {
                            CurrentUserAccessRule = rule;
                        }
                    }
                    else
                    {
                        CurrentUserAccessRule = rule;
                    }

                }
                else if (rule.IdentityReference.Value.Equals("BUILTIN\\Users"))
                {
                    if (UserAccessRule != null)
                    {
                        if (UserAccessRule.IsInherited && !rule.IsInherited)
                        {
                            UserAccessRule = rule;
                        }
                    }
                    else
                    {
                        UserAccessRule = rule;
                    }
                }
                else if (rule.IdentityReference.Value.Equals("BUILTIN\\Administrators", System.StringComparison.OrdinalIgnoreCase))
                {
                    if (AdminAccessRule != null)
                    {
                        if (AdminAccessRule.IsInherited && !rule.IsInherited)
                        {
                            AdminAccessRule = rule;
                        }
                    }
                    else
                    {
                        AdminAccessRule = rule;
                    }
                }
            }

            if (CurrentUserAccessRule != null)
            {
                SetPriority(CurrentUserAccessRule, FileAccessRole.CurrentUser);
            }
            else if (UserAccessRule != null)
            {
                SetPriority(UserAccessRule, FileAccessRole.User);
            }
            else if (AdminAccessRule != null)
            {
                SetPriority(AdminAccessRule, FileAccessRole.Administrator);
            }
            else
            {
                Priority = FileAccessPriority.NotSet;
            }
        }

        /// <summary>
        /// Grades an Allow rule into five levels per role, checking from the strongest right to the
        /// weakest. HasFlag needs every bit of the named right, so a partial set of rights falls to
        /// a lower branch. For example, ReadAndExecute | Write without Delete fails the FullControl
        /// and Modify tests, passes the third test and gives Medium.
        /// </summary>
        private void SetPriority(FileSystemAccessRule rule, FileAccessRole role)
        {
            // A Deny rule returns without touching Priority.
            if (rule.AccessControlType == AccessControlType.Allow)
            {
                if (rule.FileSystemRights.HasFlag(FileSystemRights.FullControl))
                {
                    switch (role)
                    {
                        // Roles other than the three named ones leave Priority unchanged.
                        default:
                            break;
                        case FileAccessRole.CurrentUser:
                            Priority = FileAccessPriority.CU_VeryHigh;
                            break;
                        case FileAccessRole.User:
                            Priority = FileAccessPriority.U_VeryHigh;
                            break;
                        case FileAccessRole.Administrator:
                            Priority = FileAccessPriority.A_VeryHigh;
                            break;
                    }
                }
                else if (rule.FileSystemRights.HasFlag(FileSystemRights.ReadAndExecute) && rule.FileSystemRights.HasFlag(FileSystemRights.Modify))
                {
                    switch (role)
                    {
                        default:
                            break;
                        case FileAccessRole.CurrentUser:
                            Priority = FileAccessPriority.CU_High;
                            break;
                        case FileAccessRole.User:
                            Priority = FileAccessPriority.U_High;
                            break;
                        case FileAccessRole.Administrator:
                            Priority = FileAccessPriority.A_High;
                            break;
                    }
                }
                else if (rule.FileSystemRights.HasFlag(FileSystemRights.ReadAndExecute) && rule.FileSystemRights.HasFlag(FileSystemRights.Write))
                {
                    switch (role)
                    {
                        default:
                            break;
                        case FileAccessRole.CurrentUser:
                            Priority = FileAccessPriority.CU_Medium;
                            break;
                        case FileAccessRole.User:
                            Priority = FileAccessPriority.U_Medium;
                            break;
                        case FileAccessRole.Administrator:
                            Priority = FileAccessPriority.A_Medium;
                            break;
                    }
                }
                else if (rule.FileSystemRights.HasFlag(FileSystemRights.ReadAndExecute))
                {
                    switch (role)
                    {
                        default:
                            break;
                        case FileAccessRole.CurrentUser:
                            Priority = FileAccessPriority.CU_Low;
                            break;
                        case FileAccessRole.User:
                            Priority = FileAccessPriority.U_Low;
                            break;
                        case FileAccessRole.Administrator:
                            Priority = FileAccessPriority.A_Low;
                            break;
                    }
                }
                else if (rule.FileSystemRights.HasFlag(FileSystemRights.Read))
                {
                    switch (role)
                    {
                        default:
                            break;
                        case FileAccessRole.CurrentUser:
                            Priority = FileAccessPriority.CU_VeryLow;
                            break;
                        case FileAccessRole.User:
                            Priority = FileAccessPriority.U_VeryLow;
                            break;
                        case FileAccessRole.Administrator:
                            Priority = FileAccessPriority.A_VeryLow;
                            break;
                    }
                }
                else
                {
                    // Allow rules that lack even Read, such as Write alone, end as NotSet.
                    Priority = FileAccessPriority.NotSet;
                }
            }
        }

        /// <summary>
        /// Compares only the first identity that has a rule on both objects, in owner, Users,
        /// Administrators order, and only that rule's AccessControlType and FileSystemRights. Owner
        /// names, inheritance, Priority and FusionEntry play no part, so two owner rules with equal
        /// rights make the objects equal even when their Users rules differ.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is FusionFileSecurity))
            {
                return false;
            }

            // If only one side has an owner rule, the comparison moves on to the Users rules.
            if (CurrentUserAccessRule != null && ((FusionFileSecurity)obj).CurrentUserAccessRule != null)
            {
                if (((FusionFileSecurity)obj).CurrentUserAccessRule.AccessControlType == this.CurrentUserAccessRule.AccessControlType && ((FusionFileSecurity)obj).CurrentUserAccessRule.FileSystemRights == this.CurrentUserAccessRule.FileSystemRights)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else if (this.UserAccessRule != null && ((FusionFileSecurity)obj).UserAccessRule != null)
            {
                if (((FusionFileSecurity)obj).UserAccessRule.AccessControlType == this.UserAccessRule.AccessControlType && ((FusionFileSecurity)obj).UserAccessRule.FileSystemRights == this.UserAccessRule.FileSystemRights)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else if (this.AdminAccessRule != null && ((FusionFileSecurity)obj).AdminAccessRule != null)
            {
                if (((FusionFileSecurity)obj).AdminAccessRule.AccessControlType == this.AdminAccessRule.AccessControlType && ((FusionFileSecurity)obj).AdminAccessRule.FileSystemRights == this.AdminAccessRule.FileSystemRights)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            // No identity has a rule on both sides, which includes two objects with no rules at
            // all.
            return false;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
