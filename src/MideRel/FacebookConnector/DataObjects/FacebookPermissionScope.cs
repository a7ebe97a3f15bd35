/*
 * Holds an ordered array of FacebookPermission objects and derives views of it: lists filtered by
 * action and priority, arrays of names, and comma-joined strings. Each filtered view goes through
 * the private GetPermissionScope filter, and the full views walk the whole array. Each name is the
 * enum member name. DEFAULT_PERMISSIONS is the shared default set, and the web connector sends
 * GetFullPermissionScopeAsString at login. Each view returns a new array, list or string, so
 * callers can change a result without affecting the scope.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MideRel.FacebookConnector.DataObjects
{
    /// <summary>
    /// The complete scope of Facebook permissions. Can return all permissions or parse them into consumable parts depending on the need.
    /// </summary>
    public class FacebookPermissionScope
    {

        #region Constants

        /// <summary>
        /// The default scope of Facebook permissions requested by this game.
        /// </summary>
        public static readonly FacebookPermission[] DEFAULT_PERMISSIONS = 
        { 
            new FacebookPermission(FacebookPermission.NameType.email, FacebookPermission.PriorityType.Optional, FacebookPermission.ActionType.Read),
            new FacebookPermission(FacebookPermission.NameType.public_profile, FacebookPermission.PriorityType.Critical, FacebookPermission.ActionType.Read),
            new FacebookPermission(FacebookPermission.NameType.user_friends, FacebookPermission.PriorityType.Critical, FacebookPermission.ActionType.Read),
            new FacebookPermission(FacebookPermission.NameType.publish_actions, FacebookPermission.PriorityType.Optional, FacebookPermission.ActionType.Publish)
        };

        #endregion

        /// <summary>
        /// Stored as passed in, not copied, so changes to the caller's array show through every
        /// view.
        /// </summary>
        public readonly FacebookPermission[] Permissions;

        public FacebookPermissionScope(FacebookPermission[] permissions)
        {
            Permissions = permissions;
        }

        /// <summary>
        /// Splits on commas without trimming and keeps only exact enum-name matches, in string
        /// order. "email,user_friends" gives email and user_friends, "email, user_friends" gives
        /// only email, and a repeated name is added twice. A null string throws.
        /// </summary>
        public static FacebookPermissionScope DeserializeFromCommaSeparatedString(string serializedScopeString, FacebookPermission[] availablePermissions)
        {
            List<FacebookPermission> permissionsList = new List<FacebookPermission>();
            string[] permissions = serializedScopeString.Split(new char[] { ',' });

            foreach (string scopeString in permissions)
            {
                foreach (var fbPermission in availablePermissions)
                {
                    if (fbPermission.Name.ToString() == scopeString)
                    {
                        permissionsList.Add(fbPermission);
                    }
                }
            }

            return new FacebookPermissionScope(permissionsList.ToArray());
        }

        #region Scope parsing

        /// <summary>
        /// Read permissions with optional ones included; the defaults give email, public_profile
        /// and user_friends.
        /// </summary>
        public List<FacebookPermission> GetReadPermissionScope()
        {
            return GetPermissionScope(FacebookPermission.ActionType.Read, true);
        }

        /// <summary>
        /// Critical read permissions only; the defaults give public_profile and user_friends.
        /// </summary>
        public List<FacebookPermission> GetCriticalReadPermissionScope()
        {
            return GetPermissionScope(FacebookPermission.ActionType.Read, false);
        }

        /// <summary>
        /// Publish permissions with optional ones included; the defaults give publish_actions only.
        /// </summary>
        public List<FacebookPermission> GetPublishPermissionScope()
        {
            return GetPermissionScope(FacebookPermission.ActionType.Publish, true);
        }


        /// <summary>
        /// Keeps entries whose Action matches; with includeOptional false, an entry must also be
        /// Critical. Order follows Permissions.
        /// </summary>
        private List<FacebookPermission> GetPermissionScope(FacebookPermission.ActionType actionType, bool includeOptional)
        {
            var permissionsToConvert = new List<FacebookPermission>();

            foreach (var permission in Permissions)
            {
                if (permission.Action == actionType)
                {
                    if (includeOptional || permission.Priority == FacebookPermission.PriorityType.Critical)
                    {
                        permissionsToConvert.Add(permission);
                    }
                }
            }

            return permissionsToConvert;
        }

        #endregion


        #region Permission as string array

        public string[] GetReadPermissionScopeAsStringArray()
        {
            return GetPermissionScopeAsStringArray(FacebookPermission.ActionType.Read);
        }

        public string[] GetCriticalReadPermissionScopeAsStringArray()
        {
            var criticalReadPermissions = GetCriticalReadPermissionScope();
            var stringPermissions = new string[criticalReadPermissions.Count];

            for (int i = 0; i < criticalReadPermissions.Count; i++)
            {
                stringPermissions[i] = criticalReadPermissions[i].Name.ToString();
            }

            return stringPermissions;
        }

        public string[] GetPublishPermissionScopeAsStringArray()
        {
            return GetPermissionScopeAsStringArray(FacebookPermission.ActionType.Publish);
        }

        /// <summary>
        /// Covers every entry, regardless of action or priority.
        /// </summary>
        public string[] GetPermissionScopeAsStringArray()
        {
            var permissionsToConvert = new string[Permissions.Length];

            for(int i = 0; i < Permissions.Length; i++)
            {
                permissionsToConvert[i] = Permissions[i].Name.ToString();
            }

            return permissionsToConvert;
        }

        /// <summary>
        /// Always includes optional entries; the critical-only string array is built separately
        /// above.
        /// </summary>
        private string[] GetPermissionScopeAsStringArray(FacebookPermission.ActionType actionType)
        {
            var permissions = GetPermissionScope(actionType, true);
            var stringPermissions = new string[permissions.Count];

            for (int i = 0; i < permissions.Count; i++)
            {
                stringPermissions[i] = permissions[i].Name.ToString();
            }

            return stringPermissions;
        }

        #endregion


        #region Permissions as string

        public string GetReadPermissionScopeAsString()
        {
            return GetFullPermissionScopeAsString(FacebookPermission.ActionType.Read);
        }

        public string GetPublishPermissionScopeAsString()
        {
            return GetFullPermissionScopeAsString(FacebookPermission.ActionType.Publish);
        }

        private string GetFullPermissionScopeAsString(FacebookPermission.ActionType actionType)
        {
            return String.Join(",", GetPermissionScopeAsStringArray(actionType));
        }

        /// <summary>
        /// All names joined with commas and no spaces; the defaults give
        /// "email,public_profile,user_friends,publish_actions", and an empty scope gives an empty
        /// string.
        /// </summary>
        public string GetFullPermissionScopeAsString()
        {
            return String.Join(",", GetPermissionScopeAsStringArray());
        }

        #endregion
    }
}
