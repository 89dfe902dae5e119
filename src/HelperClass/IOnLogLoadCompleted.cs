using Smart_SMS.ListItemViews;
using System.Collections.Generic;

namespace Smart_SMS.HelperClass
{
    /// <summary>
    /// Told when a page of the call log has been read.
    /// </summary>
    public interface IOnLogLoadCompleted
    {
        void OnLogComplete(List<CallParam> CallsList);
    }
}
