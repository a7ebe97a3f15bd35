/*
 * Holds one string name and one string value, with no behavior.
 */
namespace Assets.Scripts.Web_Service.ServerObjects
{
    public class DynamicParameter
    {
        #region Variables

        public string Name;
        public string Value;
        #endregion
    }
}
