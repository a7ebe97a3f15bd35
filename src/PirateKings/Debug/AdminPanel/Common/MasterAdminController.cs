using UnityEngine;


namespace PirateKings.Debug.AdminPanel.Common
{ 
    /// <summary>
    /// A master/base class for the new admin panel
    /// </summary>
    public class MasterAdminController : AbstractAdminPanel
    {

        protected void Awake()
        {
            // Outside development builds the whole admin object is destroyed before it can show.
            if (!CKMClient.Instance.IsDevelopment)
            {
                Destroy(gameObject);
            }
        }
    }
}
