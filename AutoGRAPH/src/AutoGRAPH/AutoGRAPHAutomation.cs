namespace AutoGRAPH
{
    /// <summary>
    /// Automation interface of the AutoGRAPH server. GroupIndex and CarIndex are 1-based and
    /// select the group, and the car within it, that the other members read.
    /// </summary>
    public interface AutoGRAPHAutomation
    {
        int GroupsNum { get; }
        int GroupIndex { get; set; }
        string GroupName { get; }
        string GroupAddress { get; }
        int GroupCarsNum { get; }
        int CarIndex { get; set; }
        string CarModel { get; }
        string CarNumber { get; }
        int CarDevice { get; }
        string CarLastTime { get; }
        void ReceiveOnlineData(int device);
        event IAutoGRAPHAutomationEvents_OnReceiveOnlineDataEventHandler OnReceiveOnlineData;
        event IAutoGRAPHAutomationEvents_OnCloseServerEventHandler OnCloseServer;
    }
}
