// Stand-in for EMRegSysLib, the licence server (a COM library that can't be had here).
// Declarations only: RegSys reaches the server through its licensed class factory
// (CoGetClassObject with IClassFactory2.CreateInstanceLic), which finds no server here, so the
// licence check always refuses and the program runs as an unregistered free demo.
using System.Runtime.InteropServices;

namespace EMRegSysLib
{
    public enum ERequestType
    {
        TRequestService = 0,
        TRequestUpgrade = 1,
        TRequestPlugin = 2,
    }

    [ComImport, Guid("D9E47705-D36A-44B5-B1B8-73A516BEC0B1"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IEMRegSys6
    {
        double GetProductStateEx(ref string productId, int maxFreeDemoDays, int maxRegDemoDays);
        double GetRemainingUpdateDays(ref string productId);
        int GetMaxDemoDays(ref string productId, int maxFreeDemoDays);
        int GetProductRemainigDemoDays(ref string productId, int maxFreeDemoDays, int maxRegDemoDays);
        double RegisterProduct(ref string serial, ref string productId);
        string GetUpdateURL(ref string productId);
        string RequestService(ref string productId, ERequestType requestType);
        double GetFeatureFlags(ref string productId);
    }

    [ComImport, Guid("F83299A9-F5CF-43A5-8A44-F187E9F1162C")]
    public class CoEMRegSysClass
    {
    }
}
