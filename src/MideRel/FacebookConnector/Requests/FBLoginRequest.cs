/*
 * Groups a login callback with the permissions to request and a Texture2D field.
 */
using Facebook.Unity;
using MideRel.FacebookConnector.DataObjects;
using UnityEngine;

namespace MideRel.FacebookConnector.Requests
{
    public class FBLoginRequest
    {
        public JBFBTypes.FacebookLoginCallback Callback;
        public FacebookPermission[] Permissions;
        public Texture2D SilhouetteReplacementTexture;
    }

}
