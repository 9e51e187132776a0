/*
 * Each method stands for one service operation. The request classes carry the same arguments in
 * the same order, so a change to a signature here must be matched in its request class and its
 * element Order values.
 */
namespace SelbeNo.VelnoviaWCFLibrary
{
    /// <summary>
    /// The operations of the WCF service, as the client offers them. On the wire each one is a
    /// SOAP 1.1 request with the action "http://tempuri.org/IVelnoviaWCFLibrary/" plus its name.
    /// </summary>
    public interface IVelnoviaWCFLibrary
    {
        string Hello();

        string Version();

        string TestConnection();

        string TestSQL();

        string LogDetails();

        string TransformedQuery(string Type, string Information, string CSS);

        int Scale(string Scale1, decimal Weight);

        void ClearScale(string Scale);

        decimal Weight(string Scale);

        string CheckTrigger(string Code);

        /// <summary>
        /// Its argument order is the Order 0 to 7 of LogonRequest's elements.
        /// </summary>
        string Logon(string Operator, string OperatorPassword, string CompanyId, string CompanyPassword, Language LanguageCode, LogDetail LogLevel, Instance EncoreInstance, string XMLIn);

        string Logoff(string UserId);

        string Query(string UserId, string BusinessObject, string XMLIn);

        string Fetch(string UserId, string XMLIn);

        string Post(string UserId, string BusinessObject, string XMLParameters, string XMLIn);

        /// <summary>
        /// Takes the same arguments as Post, with DeviceDetails added last.
        /// </summary>
        string ExtendedPost(string UserId, string BusinessObject, string XMLParameters, string XMLIn, string DeviceDetails);

        string QueuePost(string UserId, string BusinessObject, string XMLParameters, string XMLIn);

        string QueueCheck(string QueueID);

        string Build(string UserId, string BusinessObject, string XMLIn);

        string Update(string UserId, string BusinessObject, string XMLParameters, string XMLIn);

        string Add(string UserId, string BusinessObject, string XMLParameters, string XMLIn);

        string JSONData(string id);
    }
}
