/*
 * Configurable holder for the Facebook app ID; ApplyConfiguration has an empty body.
 */
using MideRel.Configuration.Interfaces;

namespace MideRel.FacebookConnector.Configuration
{
    public class FacebookConfiguration : IConfigurable
    {
        public string AppId { get; set; }

        #region Implementation of IConfigurable

        public void ApplyConfiguration()
        {
        }

        #endregion
    }
}
