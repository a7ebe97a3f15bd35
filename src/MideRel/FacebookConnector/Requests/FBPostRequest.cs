using System;
using MideRel.FacebookConnector.DataObjects;
using UnityEngine;

namespace MideRel.FacebookConnector.Requests
{
    /// <summary>
    /// A request object to be sent to the Post feature of the Facebook connector.
    /// </summary>
    public class FBPostRequest
    {
        /// <summary>
        /// A callback to be called when the interaction is finishes with a user, providing a status and error if there is one.
        /// </summary>
        public JBFBTypes.FacebookPostCallback Callback;

        /// <summary>
        /// Destination of the post. Either a user/friend ID (use GetProfileURDataRequest) or a Group ID
        /// </summary>
        public string TargetId;

        /// <summary>
        /// Link the post points to.
        /// </summary>
        public string Link;

        /// <summary>
        /// Name for the link. If unspecified, link's full URL is used.
        /// </summary>
        public string LinkName;


        /// <summary>
        /// Caption for the link.
        /// </summary>
        public string Caption;

        /// <summary>
        /// Description for the ink
        /// </summary>
        public string Description;

        /// <summary>
        /// URL for an image to use. If blank or unspecified, we will look first for an image at the link URL.
        /// </summary>
        public string ImgUrl;

        /// <summary>
        /// The URL for a media to be shared.
        /// </summary>
        public string MediaSource;

        /// <summary>
        /// The action name for the action dialog that sits next to a news item
        /// </summary>
        public string ActionName;

        /// <summary>
        /// The URL for the action dialog (see ActionName)
        /// </summary>
        public string ActionUrl;

        /// <summary>
        /// When logging data for tracking with Insights, use this property.
        /// </summary>
        public string Reference;

        public Uri GetLinkURI()
        {
            // Throws if Link is null or not a valid absolute URI.
            return new Uri(Link);
        }

        public override string ToString()
        {
            return string.Format
	            (@"Post Request -
                ID: {0}
                Caption: {1}
                Link Name: {2}"
                , TargetId, Caption, LinkName);
        }
    }
}
