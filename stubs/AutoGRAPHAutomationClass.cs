// Stand-in for the AutoGRAPH server, a Windows COM server that talks to the trackers and can't run
// here. It reads the groups and cars from the text file that the environment variable
// AUTOGRAPH_DATA names, one car a line: group;address;model;number;device;last time.
using System;
using System.IO;
using System.Linq;

namespace AutoGRAPH
{
    public class AutoGRAPHAutomationClass : AutoGRAPHAutomation
    {
        private readonly string[][] _cars;
        private readonly string[] _groups;

        public AutoGRAPHAutomationClass()
        {
            _cars = File.ReadAllLines(Environment.GetEnvironmentVariable("AUTOGRAPH_DATA"))
                        .Where(l => l.Trim().Length > 0)
                        .Select(l => l.Split(';'))
                        .ToArray();
            _groups = _cars.Select(c => c[0]).Distinct().ToArray();
        }

        public event IAutoGRAPHAutomationEvents_OnReceiveOnlineDataEventHandler OnReceiveOnlineData;
        public event IAutoGRAPHAutomationEvents_OnCloseServerEventHandler OnCloseServer;

        public int GroupsNum => _groups.Length;
        public int GroupIndex { get; set; }
        public string GroupName => _groups[GroupIndex - 1];
        public string GroupAddress => GroupCars[0][1];
        public int GroupCarsNum => GroupCars.Length;
        public int CarIndex { get; set; }
        public string CarModel => Car[2];
        public string CarNumber => Car[3];
        public int CarDevice => int.Parse(Car[4]);
        public string CarLastTime => Car[5];

        private string[][] GroupCars => _cars.Where(c => c[0] == GroupName).ToArray();
        private string[] Car => GroupCars[CarIndex - 1];

        /// <summary>
        /// Stamps the device's car with the current time and reports it; an unknown device doesn't answer.
        /// </summary>
        public void ReceiveOnlineData(int device)
        {
            var car = _cars.FirstOrDefault(c => int.Parse(c[4]) == device);
            if (car == null)
                return;
            car[5] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            OnReceiveOnlineData?.Invoke();
        }

        /// <summary>
        /// Shuts the server down, which tells its clients through OnCloseServer.
        /// </summary>
        public void Close()
        {
            OnCloseServer?.Invoke();
        }
    }
}
