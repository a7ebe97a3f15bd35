/*
 * Two debug subclasses of MobileFacebookConnector let a test force every permission check to fail.
 * When IsPermissionFail is set, IsPermissionGranted reports false without asking the base class.
 * Otherwise it defers to the inherited check. Both classes derive from the mobile connector and
 * behave identically.
 */
using Facebook.Unity;
using MideRel.Coroutines;
using MideRel.FacebookConnector;
using MideRel.FacebookConnector.Concrete;
using MideRel.FacebookConnector.Requests;
using MideRel.FacebookConnector.Utils;
using MideRel.Utils;
using MideRel.Logs;
using static MideRel.FacebookConnector.DataObjects.JBFBTypes;
using MideRel.Coroutines.Yields.ConcereteYields;
using MideRel.FacebookConnector.Responses;
using MideRel.Textures;
using UnityEngine;

namespace MideRel.FacebookConnector.Concrete.DebugConnectors
{
    public class DebugMobileFacebookConnector : MobileFacebookConnector
    {
        /// <summary>
        /// Defaults to false, so the connector behaves like its base until a caller sets it.
        /// </summary>
        public bool IsPermissionFail { get; set; }

        protected override bool IsPermissionGranted(FBPermissionsResponse.Permissions.Permission actualPermission)
        {
            if (IsPermissionFail)
                return false;
            
            return base.IsPermissionGranted(actualPermission);
        }
    }

    public class DebugWebFacebookConnector : MobileFacebookConnector
    {
        public bool IsPermissionFail { get; set; }

        protected override bool IsPermissionGranted(FBPermissionsResponse.Permissions.Permission actualPermission)
        {
            if (IsPermissionFail)
                return false;

            return base.IsPermissionGranted(actualPermission);
        }
    }
}
