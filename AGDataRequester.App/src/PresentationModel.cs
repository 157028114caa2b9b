using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;

namespace AGDataRequester.App
{   
    /// <summary>
    /// Абстрактный презентационный класс, от которого наследуются все остальные презентационные классы
    /// </summary>
    public abstract class PresentationModel<T>: INotifyPropertyChanged
    {
        /// <summary>
        /// Событие для уведомления об изменении свойств
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Уведомляет об изменении свойства с указанным именем
        /// </summary>
        /// <param name="propertyName">Имя свойства, для которого изменили значение</param>
        protected virtual void NotifyPropertyChanged(String propertyName)
        {
            // The event is raised only when at least one handler is subscribed; with no
            // subscribers the call does nothing.
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));

        }
                
        
        public int ItemCount
        { 
            // The count is taken from Items on every read, so the sequence is enumerated each time
            // and the stored itemCount is not used here.
            get => Items.Count();
            set
            {
                this.itemCount = value;
                this.NotifyPropertyChanged("ItemCount");
            } 
        }
        protected int itemCount;

        public IEnumerable<T> Items { 
        get => this.items;
        set
        {
            this.items = value;
            // Listeners have to watch for the name "ItemsChange" rather than "Items" to see a new
            // list.
            this.NotifyPropertyChanged("ItemsChange");

        } 
    }
        private IEnumerable<T> items;


        public virtual T SelectedItem
        {
            get => this._selectedItem;
            set
            {
                // Every assignment raises the notification, even when the same item is set again.
                this._selectedItem = value;
                this.NotifyPropertyChanged("SelectedItem");

            }
        }
        private T _selectedItem;
    }
}
