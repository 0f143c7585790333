/*
 * Base model raising a string-named ModelPropertyChanged event, copying the delegate locally
 * before the null check so a concurrent unsubscribe cannot null it mid-call.
 */
using System;

namespace WirelessAudio.PrimitivesMVVM
{
    public class ModelBase : IModelBase
    {
        #region Modelproperty changed delegate

        public event Action<string> ModelPropertyChanged;

        #endregion

        #region Model property notification

        public virtual void OnModelPropertyChanged(string propertyName)
        {
            var changed = ModelPropertyChanged;
            if (changed != null) changed(propertyName);
        }


        #endregion

    }
}
