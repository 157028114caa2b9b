using System;


namespace AGDataRequester.Domain
{
    /// <summary>
    /// A single type serves both vehicles and groups in the tree. IsGroup tells them apart, and
    /// ParentId links an item to the CarId of its parent.
    /// </summary>
    public class Car
    {
        /// <summary>
        /// Запрашивается ли данный транспорт
        /// </summary>
        public virtual bool Check { get; set; }
        /// <summary>
        /// Имя транспорта
        /// </summary>
        public virtual string Name { get; set; } 
        public virtual string GroupName { get; set; }
        /// <summary>
        /// IP или DNS имя АГ
        /// </summary>
        public virtual string GroupAddress { get; set; }
        /// <summary>
        /// Номер устройства
        /// </summary>
        public virtual int CarDevice { get; set; }
        /// <summary>
        /// Номер машины
        /// </summary>
        public virtual string CarNumber { get; set; }
        /// <summary>
        /// Является ли данный элемент дерева группой?
        /// </summary>
        public virtual bool IsGroup { get; set; }
        /// <summary>
        /// ID 
        /// </summary>
        public virtual Guid CarId { get; set; }
        /// <summary>
        /// Id родителя
        /// </summary>
        public virtual Guid ParentId { get; set; }
        /// <summary>
        /// Модель транспортного средства
        /// </summary>
        public virtual string CarModel { get; set; }
        /// <summary>
        /// Дата последнего обновления
        /// </summary>
        public virtual DateTime? LastData { get; set; }
        /// <summary>
        /// Индекс объекта
        /// </summary>
        public int CarIndex { get; set; }
        /// <summary>
        /// Индекс группы
        /// </summary>
        public int GroupIndex { get; set; }

        /// <summary>
        /// Only Name and CarDevice appear in the text, so two items with the same name and device
        /// number print identically.
        /// </summary>
        public override string ToString()
        {
            // If Name is null, string concatenation treats it as empty, so this never throws.
            return "Имя ТС: " + this.Name + "№АГ: " + this.CarDevice;
        }
    }
}
