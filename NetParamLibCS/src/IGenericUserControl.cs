/*
 * The parameter contract for a component that serves under its own host name. Its calls match
 * those of ParameterManager, but the parameter type is passed as an int.
 */
using NetRpcLib;

namespace NetParamLibCS
{
    /// <summary>
    /// A component that serves parameters under its own host name (NetClientManager.AddComponent).
    /// </summary>
    public interface IGenericUserControl
    {
        int AddSubscription(string aParameterListName);
        VariantData[] AddLocalParameterToSubscription(string aParameterListName, string aParameterName, int aParameterType,
            ByteArrayIndexDelegate aByteArrayIndexDelegate);
        string GetParameterValue(string aParameterName, int aParameterType);
        int SetParameterValue(string aParameterName, int aParameterType, string aParameterValue);
        void ResendParameterValue(string aParameterName, int aParameterType);
    }
}
