/*
 * Holds an Open Graph action name, its string parameters and a callback reporting success, post ID
 * and reason.
 */
using System.Collections.Generic;
using MideRel.FacebookConnector.DataObjects;

namespace MideRel.FacebookConnector.Requests
{
    public class FBOpenGraphRequest
    {
        public JBFBTypes.FacebookOpenGraphCallback Callback;
        public string Action;
        public Dictionary<string, string> Parameters;
    }

}
