/*
 * Batches property-change notifications. Between BeginPropertyUpdate and its matching
 * EndPropertyUpdate, both OnPropertyChanged overloads only record the property name. The outermost
 * EndPropertyUpdate then raises one notification per recorded name. Calls nest through a counter,
 * so only the last End flushes, and passing false to it discards the names instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace SeldaZa.ComponentModel
{
    // Property updated att one time
    public abstract class ObservableModelEx : ObservableModel
    {
        int _beginPropertyUpdate;
        /// <summary>
        /// Distinct names deferred in first-change order. The list exists only from the outermost
        /// Begin to the outermost End and is null otherwise.
        /// </summary>
        List<string> _updatedProperties;

        protected override void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            if (this._beginPropertyUpdate > 0)
                StoreProperty(propertyName);
            else
                base.OnPropertyChanged(propertyName);
        }

        protected override void OnPropertyChanged(object oldValue = null, object newValue = null, [CallerMemberName]string propertyName = null)
        {
            if (this._beginPropertyUpdate > 0)
                StoreProperty(propertyName);
            else
                base.OnPropertyChanged(oldValue, newValue, propertyName);
        }

        protected void BeginPropertyUpdate()
        {
            this._beginPropertyUpdate++;
            if (this._updatedProperties == null)
                this._updatedProperties = new List<string>();
        }

        protected void EndPropertyUpdate(bool update = true)
        {
            // An End without a matching Begin is ignored, so the counter never goes below zero.
            if (this._beginPropertyUpdate > 0)
            {
                this._beginPropertyUpdate--;
                if (this._beginPropertyUpdate == 0)
                {
                    // Update properties stored
                    if (update && this._updatedProperties != null)
                    {
                        int i = 0;
                        // Each pass raises index 0 and then removes it, so names go out in the
                        // order they were first recorded. The counter is already zero, so these
                        // calls reach the base class. The name-only overload is used, so old and
                        // new values are not passed on.
                        while (this._updatedProperties.Count > 0)
                        {
                            this.OnPropertyChanged(this._updatedProperties[i]);
                            this._updatedProperties.RemoveAt(i);
                        }
                    }

                    if (this._updatedProperties != null)
                        this._updatedProperties = null;
                }
            }
        }

        void StoreProperty(string propertyName)
        {
            // Blank names are dropped and a repeated name is kept once, so three changes to Width
            // in one batch give one notification.
            if (!string.IsNullOrWhiteSpace(propertyName) && !this._updatedProperties.Contains(propertyName))
                this._updatedProperties.Add(propertyName);
        }
    }
}
