/*
 * Holds the car and group list for the UI, lets whole groups be checked or unchecked, and polls
 * the checked cars for live data through AutographApi, reporting progress through EventLog. Call
 * InitializeAsync and then UpdateAsync first, because the other methods read Items, which is null
 * until UpdateAsync assigns it. Timeout and Cancellation are shared settings that are read again
 * on every poll.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using AGTechControl.AGAccessLayer;
using AGDataRequester.Domain;

namespace AGDataRequester.App
{
    public class CarListPresentationModel : PresentationModel<Car>
    {
        public CarListPresentationModel()
        {
            // The source is created once here. ReciveSelectedCarAsync reads its Token again for
            // each car, so a source assigned in the middle of a poll applies from the next car
            // onward.
            Cancellation = new CancellationTokenSource();
        }

        /// <summary>
        /// Метод инициализации средств обмена с Автографом.
        /// </summary>
        public async Task InitializeAsync()
        {
            // Skips initialization when the API reports that it is already initialized, so
            // repeated calls are harmless.
            if (!AutographApi.IsInitialize)
            {
                await AutographApi.InitializeAsync();
            }
        }

        /// <summary>
        /// Токен отмены асинхронной задачи
        /// </summary>
        public CancellationTokenSource Cancellation { get; set; }
        /// <summary>
        /// Отправляет комманду на старт обмена.
        /// </summary>
        public bool Start { get; set; }
        /// <summary>
        /// Таймаут оперативного обмена.
        /// </summary>
        public int Timeout { get; set; }

        public event EventHandler<MessageEventArgs> EventLog;
        public event EventHandler<MessageEventArgs> OnEnd;

        /// <summary>
        /// Загрузка списков устройств
        /// </summary>
        public async Task UpdateAsync()
        {
            this.OnEventLog("Загрузка данных с Автографа...");
            // Assigning Items goes through the base setter, which raises PropertyChanged so that
            // bound views refresh.
            this.Items = await AutographApi.GetCarDeviceListAsync();
            this.OnEventLog("Данные с Автографа загружены.");
        }

        /// <summary>
        ///  Метод опроса устройств.
        /// </summary>
        public async Task<bool> ReciveSelectedCarAsync()
        {
            this.OnEventLog("Начала опроса... ");
            // Only checked leaf cars are polled. Groups act only as containers for checkbox
            // selection.
            var cars = Items.Where(c => !c.IsGroup && c.Check)
                            .ToList();
            // Проверка существуют ли активные устройства.
           if (cars.Count == 0)
            {
                this.OnEventLog("Опрос окончен.");
                return false;
            }

            try
            {
                foreach (var curCar in cars)
                {
                    // Cars are polled one after another, each with the same Timeout and token. If
                    // any call throws, including on cancellation, the loop stops at that car.
                    // Earlier cars keep their new LastData, and OnEnd is not raised.
                    curCar.LastData = await AutographApi.ReceiveOnlineDataAsync(curCar, this.Timeout, this.Cancellation.Token);
                    this.OnEventLog($"Опрошено устройство: {curCar.ToString()}");
                }
            }
            catch (Exception)
            {
                this.OnEventLog("Опрос остановлен.");
                return false;
            }
            this.OnEventLog("Опрос окончен.");
            // OnEnd is raised only after every selected car was polled, and it is passed null
            // event arguments.
            this.OnEnd?.Invoke(this, null);
            return true;

        }

        /// <summary>
        /// Генерация события для логирования действии.
        /// </summary>
        public void OnEventLog(string message)
        {
            if (EventLog != null)
            {
                this.EventLog(this, new MessageEventArgs(message));
            }
        }

        /// <summary>
        /// Проверка "Выбрать все" активные чекбоксы.
        /// </summary>
        public void CheckAllGroup(Car group, bool state)
        {
            // Recurses into child groups so a whole subtree gets the same state. For example, for
            // group A holding group B holding car C, calling it on A sets B, then C.
            var intems = this.Items.Where(c => c.ParentId == group.CarId);
            foreach (var item in intems)
            {
                item.Check = state;
                if (item.IsGroup)
                {
                    this.CheckAllGroup(item, state);
                }

            }
        }

        /// <summary>
        /// Узнает принадлежность SelectedItem
        /// </summary>
        /// <returns>при true-группа</returns>
        public bool SelectedItemIsGroup()
        {
            // Requires SelectedItem to be set.
            return this.SelectedItem.IsGroup;
        }

        /// <summary>
        /// Получает все группы
        /// </summary>
        public IEnumerable<Car> GetAllGroup()
        {
            return this.Items.Where(c => c.IsGroup);
        }
    }
}
