/*
 * Wraps a single automation object held in static state, so that its vehicle groups and cars can
 * be listed as Car records and online data can be requested for a car. Initialize creates the
 * object and subscribes to its two events, and it must run before any other method, since they all
 * read _autoGraph. The object works like a cursor: setting GroupIndex and CarIndex selects the
 * group or car whose properties are then read. Every method shares and moves that selection.
 * _counterDelay is shared between the wait loop and the data event.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using AGDataRequester.Domain;
using AutoGRAPH;

namespace AGTechControl.AGAccessLayer
{
	public partial class AutographApi
	{
        public static bool IsInitialize { get; set; }
        private static AutoGRAPHAutomation _autoGraph;
        private static int _counterDelay;

        private static void _autoGraph_OnReceiveOnlineData()
        {
            // Setting this to zero restarts the polling loop in ReceiveOnlineDataAsync, so each
            // data event that arrives lengthens the wait.
            _counterDelay = 0;
        }

        public static Task InitializeAsync()
	    {
	        return TaskEx.Run(() => Initialize());
	    }

	    private static void Initialize()
	    {
	        _autoGraph = new AutoGRAPHAutomationClass();
	        _autoGraph.OnReceiveOnlineData += _autoGraph_OnReceiveOnlineData;
	        _autoGraph.OnCloseServer += _autoGraph_OnCloseServer;
	        IsInitialize = true;
	    }

	    private static void _autoGraph_OnCloseServer()
	    {
            IsInitialize = false;
	    }

	    public static IEnumerable<Car> GetCarDeviceList()
	    {
	        // Group and car indices are 1-based, up to the counts reported for the current
	        // selection.
	        for (var i = 1; i <= _autoGraph.GroupsNum; i++)
	        {
	            _autoGraph.GroupIndex = i;
	            var group = new Car
	            {
	                IsGroup = true,
	                Name = _autoGraph.GroupName,
	                CarId = Guid.NewGuid()
	            };
	            // The group is yielded before its cars, and each car's ParentId takes the group's
	            // new Guid, so the ids differ on every enumeration.
	            yield return group;
	            for (var j = 1; j <= _autoGraph.GroupCarsNum; j++)
	            {
	                _autoGraph.CarIndex = j;
	                yield return new Car
	                {
	                    Name = (_autoGraph.CarModel + " - " + _autoGraph.CarNumber),
	                    CarModel = _autoGraph.CarModel,
	                    CarNumber = _autoGraph.CarNumber,
	                    CarDevice = _autoGraph.CarDevice,
	                    GroupAddress = _autoGraph.GroupAddress,
	                    GroupName = _autoGraph.GroupName,
	                    CarIndex = _autoGraph.CarIndex,
	                    GroupIndex = _autoGraph.GroupIndex,
                        CarId = Guid.NewGuid(),
	                    ParentId = group.CarId,
                        Check = false,
	                    LastData = GetLastTimeData()
	                };
	            }
	        }
	    }

	    private static DateTime? GetLastTimeData()
        {
            DateTime? date = null;
            DateTime d;
            // If CarLastTime does not parse, the result stays null.
            if (DateTime.TryParse(_autoGraph.CarLastTime,out d))
                date = d;

            return date;
        }

	    private static DateTime? GetLastTimeData(Car car)
        {
            // The car's stored indices move the shared cursor back to that car before its time is
            // read.
            _autoGraph.GroupIndex = car.GroupIndex;
            _autoGraph.CarIndex = car.CarIndex;
	        return GetLastTimeData();
	    }

	    public static async Task<DateTime?> ReceiveOnlineDataAsync(Car car, int timeout, CancellationToken cancel = default(CancellationToken))
	    {
            await TaskEx.Run(() => _autoGraph.ReceiveOnlineData(car.CarDevice), cancel);
	        // With no data events, the loop ends after 100 delays of timeout×10 ms, about timeout
	        // seconds in total; a timeout of 5 waits about 5 s.
	        while (_counterDelay != 100)
	        {
	            await TaskEx.Delay(timeout*10, cancel);
	            _counterDelay++;
	        }
	        _counterDelay = 0;
	        return GetLastTimeData(car);
	    }

	    public static Task<List<Car>> GetCarDeviceListAsync()
	    {
	        // ToList runs the lazy enumeration, with all of its cursor moves, on the background
	        // task.
	        return TaskEx.Run(() => GetCarDeviceList().ToList());
	    }
	}
}
