/*
 * Immutable description of one permission: which one, whether it is critical or optional, and
 * whether it reads or publishes. Scopes filter on these three values.
 */
using System;

namespace MideRel.FacebookConnector.DataObjects
{
    /// <summary>
    /// The object handling a single permission and its options.
    /// </summary>
    public class FacebookPermission
    {
        #region Enums

        /// <summary>
        /// ToString of a member is used as the permission string in scopes, such as user_friends,
        /// so renaming a member changes what is requested.
        /// </summary>
        public enum NameType
        {
            public_profile,
            email,
            user_friends,
            publish_actions,
            user_hometown
        }

        public enum PriorityType
        {
            Critical,
            Optional
        }

        public enum ActionType
        {
            Read,
            Publish
        }

        public enum StatusType
        {
            granted,
            declined
        }

        #endregion

        public FacebookPermission(NameType type, PriorityType priorityType, ActionType actionType)
        {
            Name = type;
            Priority = priorityType;
            Action = actionType;
        }

        public NameType Name { get; private set; }
        public PriorityType Priority { get; private set; }
        public ActionType Action { get; private set; }
    }
}
