/*
 * Records when an island was completed, together with an integer island level.
 */
using System;

namespace Assets.Scripts.Web_Service.ServerObjects
{
    public class IslandCompletion
    {
        #region Variables
        
        public DateTime CompleteTime;

        public int IslandLevel;
        #endregion

    }
}
