using SelbeNo;
using SelbeNo.VelnoviaWCFLibrary;

[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
public class VelnoviaWCFLibraryClient : SelbeNo.Microsoft.Tools.ServiceModel.CFClientBase<IVelnoviaWCFLibrary>, IVelnoviaWCFLibrary {
    
    public VelnoviaWCFLibraryClient() : 
            this(CreateDefaultBinding(), EndpointAddress) {
    }
    
    public VelnoviaWCFLibraryClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
            base(binding, remoteAddress) {
        this.addProtectionRequirements(binding);
    }

    private HelloResponse Hello(HelloRequest request) {
        CFInvokeInfo info = new CFInvokeInfo();
        info.Action = ("http://tempuri.org/IVelnoviaWCFLibrary/Hello");
        info.RequestIsWrapped = true;
        info.ReplyAction = ("http://tempuri.org/IVelnoviaWCFLibrary/HelloResponse");
        info.ResponseIsWrapped = true;
        return base.Invoke<HelloRequest, HelloResponse>(info, request);
    }
    
    public string Hello() {
        HelloRequest inValue = new HelloRequest();
        HelloResponse retVal = this.Hello(inValue);
        if (retVal == null) return string.Empty;
        return retVal.HelloResult;
    }
    
    private VersionResponse Version(VersionRequest request) {
        CFInvokeInfo info = new CFInvokeInfo();
        info.Action = ("http://tempuri.org/IVelnoviaWCFLibrary/Version");
        info.RequestIsWrapped = true;
        info.ReplyAction = ("http://tempuri.org/IVelnoviaWCFLibrary/VersionResponse");
        info.ResponseIsWrapped = true;
        return base.Invoke<VersionRequest, VersionResponse>(info, request);
    }
    
    public string Version() {
        VersionRequest inValue = new VersionRequest();
        VersionResponse retVal = this.Version(inValue);
        if (retVal == null) return string.Empty;
        return retVal.VersionResult;
    }
    
    private TestConnectionResponse TestConnection(TestConnectionRequest request) {
        CFInvokeInfo info = new CFInvokeInfo();
        info.Action = ("http://tempuri.org/IVelnoviaWCFLibrary/TestConnection");
        info.RequestIsWrapped = true;
        info.ReplyAction = ("http://tempuri.org/IVelnoviaWCFLibrary/TestConnectionResponse");
        info.ResponseIsWrapped = true;
        return base.Invoke<TestConnectionRequest, TestConnectionResponse>(info, request);
    }
    
    public string TestConnection() {
        TestConnectionRequest inValue = new TestConnectionRequest();
        TestConnectionResponse retVal = this.TestConnection(inValue);
        if (retVal == null) return string.Empty;
        return retVal.TestConnectionResult;
    }
    
    private TestSQLResponse TestSQL(TestSQLRequest request) {
        CFInvokeInfo info = new CFInvokeInfo();
        info.Action = ("http://tempuri.org/IVelnoviaWCFLibrary/TestSQL");
        info.RequestIsWrapped = true;
        info.ReplyAction = ("http://tempuri.org/IVelnoviaWCFLibrary/TestSQLResponse");
        info.ResponseIsWrapped = true;
        return base.Invoke<TestSQLRequest, TestSQLResponse>(info, request);
    }
    
    public string TestSQL() {
        TestSQLRequest inValue = new TestSQLRequest();
        TestSQLResponse retVal = this.TestSQL(inValue);
        if (retVal == null) return string.Empty;
        return retVal.TestSQLResult;
    }
    
    private LogDetailsResponse LogDetails(LogDetailsRequest request) {
        CFInvokeInfo info = new CFInvokeInfo();
        info.Action = ("http://tempuri.org/IVelnoviaWCFLibrary/LogDetails");
        info.RequestIsWrapped = true;
        info.ReplyAction = ("http://tempuri.org/IVelnoviaWCFLibrary/LogDetailsResponse");
        info.ResponseIsWrapped = true;
        return base.Invoke<LogDetailsRequest, LogDetailsResponse>(info, request);
    }
    
    public string LogDetails() {
        LogDetailsRequest inValue = new LogDetailsRequest();
        LogDetailsResponse retVal = this.LogDetails(inValue);
        if (retVal == null) return string.Empty;
        return retVal.LogDetailsResult;
    }
    
    private TransformedQueryResponse TransformedQuery(TransformedQueryRequest request) {
        CFInvokeInfo info = new CFInvokeInfo();
        info.Action = ("http://tempuri.org/IVelnoviaWCFLibrary/TransformedQuery");
        info.RequestIsWrapped = true;
        info.ReplyAction = ("http://tempuri.org/IVelnoviaWCFLibrary/TransformedQueryResponse");
        info.ResponseIsWrapped = true;
        return base.Invoke<TransformedQueryRequest, TransformedQueryResponse>(info, request);
    }
    
    public string TransformedQuery(string Type, string Information, string CSS) {
        TransformedQueryRequest inValue = new TransformedQueryRequest(Type, Information, CSS);
        TransformedQueryResponse retVal = this.TransformedQuery(inValue);
        if (retVal == null) return string.Empty;
        return retVal.TransformedQueryResult;
    }
    
    private ScaleResponse Scale(ScaleRequest request) {
        CFInvokeInfo info = new CFInvokeInfo();
        info.Action = ("http://tempuri.org/IVelnoviaWCFLibrary/Scale");
        info.RequestIsWrapped = true;
        info.ReplyAction = ("http://tempuri.org/IVelnoviaWCFLibrary/ScaleResponse");
        info.ResponseIsWrapped = true;
        return base.Invoke<ScaleRequest, ScaleResponse>(info, request);
    }
    
    public int Scale(string Scale1, decimal Weight) {
        ScaleRequest inValue = new ScaleRequest(Scale1, Weight);
        ScaleResponse retVal = this.Scale(inValue);
        if (retVal == null) return 0;
        return retVal.ScaleResult;
    }
    
    private ClearScaleResponse ClearScale(ClearScaleRequest request) {
        CFInvokeInfo info = new CFInvokeInfo();
        info.Action = ("http://tempuri.org/IVelnoviaWCFLibrary/ClearScale");
        info.RequestIsWrapped = true;
        info.ReplyAction = ("http://tempuri.org/IVelnoviaWCFLibrary/ClearScaleResponse");
        info.ResponseIsWrapped = true;
        return base.Invoke<ClearScaleRequest, ClearScaleResponse>(info, request);
    }
    
    public void ClearScale(string Scale) {
        ClearScaleRequest inValue = new ClearScaleRequest(Scale);
        ClearScaleResponse retVal = this.ClearScale(inValue);
    }
    
    private WeightResponse Weight(WeightRequest request) {
        CFInvokeInfo info = new CFInvokeInfo();
        info.Action = ("http://tempuri.org/IVelnoviaWCFLibrary/Weight");
        info.RequestIsWrapped = true;
        info.ReplyAction = ("http://tempuri.org/IVelnoviaWCFLibrary/WeightResponse");
        info.ResponseIsWrapped = true;
        return base.Invoke<WeightRequest, WeightResponse>(info, request);
    }
    
    public decimal Weight(string Scale) {
        WeightRequest inValue = new WeightRequest(Scale);
        WeightResponse retVal = this.Weight(inValue);
        if (retVal == null) return 0;
        return retVal.WeightResult;
    }
    
    private CheckTriggerResponse CheckTrigger(CheckTriggerRequest request) {
        CFInvokeInfo info = new CFInvokeInfo();
        info.Action = ("http://tempuri.org/IVelnoviaWCFLibrary/CheckTrigger");
        info.RequestIsWrapped = true;
        info.ReplyAction = ("http://tempuri.org/IVelnoviaWCFLibrary/CheckTriggerResponse");
        info.ResponseIsWrapped = true;
        return base.Invoke<CheckTriggerRequest, CheckTriggerResponse>(info, request);
    }
    
    public string CheckTrigger(string Code) {
        CheckTriggerRequest inValue = new CheckTriggerRequest(Code);
        CheckTriggerResponse retVal = this.CheckTrigger(inValue);
        if (retVal == null) return string.Empty;
        return retVal.CheckTriggerResult;
    }
    
    private LogonResponse Logon(LogonRequest request) {
        CFInvokeInfo info = new CFInvokeInfo();
        info.Action = ("http://tempuri.org/IVelnoviaWCFLibrary/Logon");
        info.RequestIsWrapped = true;
        info.ReplyAction = ("http://tempuri.org/IVelnoviaWCFLibrary/LogonResponse");
        info.ResponseIsWrapped = true;
        return base.Invoke<LogonRequest, LogonResponse>(info, request);
    }
    
    public string Logon(string Operator, string OperatorPassword, string CompanyId, string CompanyPassword, Language LanguageCode, LogDetail LogLevel, Instance EncoreInstance, string XMLIn) {
        LogonRequest inValue = new LogonRequest(Operator, OperatorPassword, CompanyId, CompanyPassword, LanguageCode, LogLevel, EncoreInstance, XMLIn);
        LogonResponse retVal = this.Logon(inValue);
        if (retVal == null) return string.Empty;
        return retVal.LogonResult;
    }
    
    private LogoffResponse Logoff(LogoffRequest request) {
        CFInvokeInfo info = new CFInvokeInfo();
        info.Action = ("http://tempuri.org/IVelnoviaWCFLibrary/Logoff");
        info.RequestIsWrapped = true;
        info.ReplyAction = ("http://tempuri.org/IVelnoviaWCFLibrary/LogoffResponse");
        info.ResponseIsWrapped = true;
        return base.Invoke<LogoffRequest, LogoffResponse>(info, request);
    }
    
    public string Logoff(string UserId) {
        LogoffRequest inValue = new LogoffRequest(UserId);
        LogoffResponse retVal = this.Logoff(inValue);
        if (retVal == null) return string.Empty;
        return retVal.LogoffResult;
    }
    
    private QueryResponse Query(QueryRequest request) {
        CFInvokeInfo info = new CFInvokeInfo();
        info.Action = ("http://tempuri.org/IVelnoviaWCFLibrary/Query");
        info.RequestIsWrapped = true;
        info.ReplyAction = ("http://tempuri.org/IVelnoviaWCFLibrary/QueryResponse");
        info.ResponseIsWrapped = true;
        return base.Invoke<QueryRequest, QueryResponse>(info, request);
    }
    
    public string Query(string UserId, string BusinessObject, string XMLIn) {
        QueryRequest inValue = new QueryRequest(UserId, BusinessObject, XMLIn);
        QueryResponse retVal = this.Query(inValue);
        if (retVal == null) return string.Empty;
        return retVal.QueryResult;
    }
    
    private FetchResponse Fetch(FetchRequest request) {
        CFInvokeInfo info = new CFInvokeInfo();
        info.Action = ("http://tempuri.org/IVelnoviaWCFLibrary/Fetch");
        info.RequestIsWrapped = true;
        info.ReplyAction = ("http://tempuri.org/IVelnoviaWCFLibrary/FetchResponse");
        info.ResponseIsWrapped = true;
        return base.Invoke<FetchRequest, FetchResponse>(info, request);
    }
    
    public string Fetch(string UserId, string XMLIn) {
        FetchRequest inValue = new FetchRequest(UserId, XMLIn);
        FetchResponse retVal = this.Fetch(inValue);
        if (retVal == null) return string.Empty;
        return retVal.FetchResult;
    }
    
    private PostResponse Post(PostRequest request) {
        CFInvokeInfo info = new CFInvokeInfo();
        info.Action = ("http://tempuri.org/IVelnoviaWCFLibrary/Post");
        info.RequestIsWrapped = true;
        info.ReplyAction = ("http://tempuri.org/IVelnoviaWCFLibrary/PostResponse");
        info.ResponseIsWrapped = true;
        return base.Invoke<PostRequest, PostResponse>(info, request);
    }
    
    public string Post(string UserId, string BusinessObject, string XMLParameters, string XMLIn) {
        PostRequest inValue = new PostRequest(UserId, BusinessObject, XMLParameters, XMLIn);
        PostResponse retVal = this.Post(inValue);
        if (retVal == null) return string.Empty;
        return retVal.PostResult;
    }
    
    private ExtendedPostResponse ExtendedPost(ExtendedPostRequest request) {
        CFInvokeInfo info = new CFInvokeInfo();
        info.Action = ("http://tempuri.org/IVelnoviaWCFLibrary/ExtendedPost");
        info.RequestIsWrapped = true;
        info.ReplyAction = ("http://tempuri.org/IVelnoviaWCFLibrary/ExtendedPostResponse");
        info.ResponseIsWrapped = true;
        return base.Invoke<ExtendedPostRequest, ExtendedPostResponse>(info, request);
    }
    
    public string ExtendedPost(string UserId, string BusinessObject, string XMLParameters, string XMLIn, string DeviceDetails) {
        ExtendedPostRequest inValue = new ExtendedPostRequest(UserId, BusinessObject, XMLParameters, XMLIn, DeviceDetails);
        ExtendedPostResponse retVal = this.ExtendedPost(inValue);
        if (retVal == null) return string.Empty;
        return retVal.ExtendedPostResult;
    }
    
    private QueuePostResponse QueuePost(QueuePostRequest request) {
        CFInvokeInfo info = new CFInvokeInfo();
        info.Action = ("http://tempuri.org/IVelnoviaWCFLibrary/QueuePost");
        info.RequestIsWrapped = true;
        info.ReplyAction = ("http://tempuri.org/IVelnoviaWCFLibrary/QueuePostResponse");
        info.ResponseIsWrapped = true;
        return base.Invoke<QueuePostRequest, QueuePostResponse>(info, request);
    }
    
    public string QueuePost(string UserId, string BusinessObject, string XMLParameters, string XMLIn) {
        QueuePostRequest inValue = new QueuePostRequest(UserId, BusinessObject, XMLParameters, XMLIn);
        QueuePostResponse retVal = this.QueuePost(inValue);
        if (retVal == null) return string.Empty;
        return retVal.QueuePostResult;
    }
    
    private QueueCheckResponse QueueCheck(QueueCheckRequest request) {
        CFInvokeInfo info = new CFInvokeInfo();
        info.Action = ("http://tempuri.org/IVelnoviaWCFLibrary/QueueCheck");
        info.RequestIsWrapped = true;
        info.ReplyAction = ("http://tempuri.org/IVelnoviaWCFLibrary/QueueCheckResponse");
        info.ResponseIsWrapped = true;
        return base.Invoke<QueueCheckRequest, QueueCheckResponse>(info, request);
    }
    
    public string QueueCheck(string QueueID) {
        QueueCheckRequest inValue = new QueueCheckRequest(QueueID);
        QueueCheckResponse retVal = this.QueueCheck(inValue);
        if (retVal == null) return string.Empty;
        return retVal.QueueCheckResult;
    }
    
    private BuildResponse Build(BuildRequest request) {
        CFInvokeInfo info = new CFInvokeInfo();
        info.Action = ("http://tempuri.org/IVelnoviaWCFLibrary/Build");
        info.RequestIsWrapped = true;
        info.ReplyAction = ("http://tempuri.org/IVelnoviaWCFLibrary/BuildResponse");
        info.ResponseIsWrapped = true;
        return base.Invoke<BuildRequest, BuildResponse>(info, request);
    }
    
    public string Build(string UserId, string BusinessObject, string XMLIn) {
        BuildRequest inValue = new BuildRequest(UserId, BusinessObject, XMLIn);
        BuildResponse retVal = this.Build(inValue);
        if (retVal == null) return string.Empty;
        return retVal.BuildResult;
    }
    
    private UpdateResponse Update(UpdateRequest request) {
        CFInvokeInfo info = new CFInvokeInfo();
        info.Action = ("http://tempuri.org/IVelnoviaWCFLibrary/Update");
        info.RequestIsWrapped = true;
        info.ReplyAction = ("http://tempuri.org/IVelnoviaWCFLibrary/UpdateResponse");
        info.ResponseIsWrapped = true;
        return base.Invoke<UpdateRequest, UpdateResponse>(info, request);
    }
    
    public string Update(string UserId, string BusinessObject, string XMLParameters, string XMLIn) {
        UpdateRequest inValue = new UpdateRequest(UserId, BusinessObject, XMLParameters, XMLIn);
        UpdateResponse retVal = this.Update(inValue);
        if (retVal == null) return string.Empty;
        return retVal.UpdateResult;
    }
    
    private AddResponse Add(AddRequest request) {
        CFInvokeInfo info = new CFInvokeInfo();
        info.Action = ("http://tempuri.org/IVelnoviaWCFLibrary/Add");
        info.RequestIsWrapped = true;
        info.ReplyAction = ("http://tempuri.org/IVelnoviaWCFLibrary/AddResponse");
        info.ResponseIsWrapped = true;
        return base.Invoke<AddRequest, AddResponse>(info, request);
    }
    
    public string Add(string UserId, string BusinessObject, string XMLParameters, string XMLIn) {
        AddRequest inValue = new AddRequest(UserId, BusinessObject, XMLParameters, XMLIn);
        AddResponse retVal = this.Add(inValue);
        if (retVal == null) return string.Empty;
        return retVal.AddResult;
    }
    
    private JSONDataResponse JSONData(JSONDataRequest request) {
        CFInvokeInfo info = new CFInvokeInfo();
        info.Action = ("http://tempuri.org/IVelnoviaWCFLibrary/JSONData");
        info.RequestIsWrapped = true;
        info.ReplyAction = ("http://tempuri.org/IVelnoviaWCFLibrary/JSONDataResponse");
        info.ResponseIsWrapped = true;
        return base.Invoke<JSONDataRequest, JSONDataResponse>(info, request);
    }
    
    public string JSONData(string id) {
        JSONDataRequest inValue = new JSONDataRequest(id);
        JSONDataResponse retVal = this.JSONData(inValue);
        if (retVal == null) return string.Empty;
        return retVal.JSONDataResult;
    }
    
    public static System.ServiceModel.Channels.Binding CreateDefaultBinding() {
        System.ServiceModel.Channels.CustomBinding result = new System.ServiceModel.Channels.CustomBinding();
        result.Elements.Add(new System.ServiceModel.Channels.TextMessageEncodingBindingElement(System.ServiceModel.Channels.MessageVersion.Soap11, System.Text.Encoding.UTF8));
        result.Elements.Add(new System.ServiceModel.Channels.HttpTransportBindingElement());
        return result;
    }
    
    private void addProtectionRequirements(System.ServiceModel.Channels.Binding binding) {
        if ((SelbeNo.Microsoft.Tools.ServiceModel.CFClientBase<IVelnoviaWCFLibrary>.IsSecureMessageBinding(binding) == false)) {
            return;
        }
        System.ServiceModel.Security.ChannelProtectionRequirements protectRequire = new System.ServiceModel.Security.ChannelProtectionRequirements();
        SelbeNo.Microsoft.Tools.ServiceModel.CFClientBase<IVelnoviaWCFLibrary>.ApplyProtection("http://tempuri.org/IVelnoviaWCFLibrary/Hello", protectRequire.IncomingSignatureParts, true);
        SelbeNo.Microsoft.Tools.ServiceModel.CFClientBase<IVelnoviaWCFLibrary>.ApplyProtection("http://tempuri.org/IVelnoviaWCFLibrary/Hello", protectRequire.IncomingEncryptionParts, true);
        SelbeNo.Microsoft.Tools.ServiceModel.CFClientBase<IVelnoviaWCFLibrary>.ApplyProtection("http://tempuri.org/IVelnoviaWCFLibrary/Version", protectRequire.IncomingSignatureParts, true);
        SelbeNo.Microsoft.Tools.ServiceModel.CFClientBase<IVelnoviaWCFLibrary>.ApplyProtection("http://tempuri.org/IVelnoviaWCFLibrary/Version", protectRequire.IncomingEncryptionParts, true);
        SelbeNo.Microsoft.Tools.ServiceModel.CFClientBase<IVelnoviaWCFLibrary>.ApplyProtection("http://tempuri.org/IVelnoviaWCFLibrary/TestConnection", protectRequire.IncomingSignatureParts, true);
        SelbeNo.Microsoft.Tools.ServiceModel.CFClientBase<IVelnoviaWCFLibrary>.ApplyProtection("http://tempuri.org/IVelnoviaWCFLibrary/TestConnection", protectRequire.IncomingEncryptionParts, true);
        SelbeNo.Microsoft.Tools.ServiceModel.CFClientBase<IVelnoviaWCFLibrary>.ApplyProtection("http://tempuri.org/IVelnoviaWCFLibrary/TestSQL", protectRequire.IncomingSignatureParts, true);
        SelbeNo.Microsoft.Tools.ServiceModel.CFClientBase<IVelnoviaWCFLibrary>.ApplyProtection("http://tempuri.org/IVelnoviaWCFLibrary/TestSQL", protectRequire.IncomingEncryptionParts, true);
        SelbeNo.Microsoft.Tools.ServiceModel.CFClientBase<IVelnoviaWCFLibrary>.ApplyProtection("http://tempuri.org/IVelnoviaWCFLibrary/LogDetails", protectRequire.IncomingSignatureParts, true);
        SelbeNo.Microsoft.Tools.ServiceModel.CFClientBase<IVelnoviaWCFLibrary>.ApplyProtection("http://tempuri.org/IVelnoviaWCFLibrary/LogDetails", protectRequire.IncomingEncryptionParts, true);
        SelbeNo.Microsoft.Tools.ServiceModel.CFClientBase<IVelnoviaWCFLibrary>.ApplyProtection("http://tempuri.org/IVelnoviaWCFLibrary/TransformedQuery", protectRequire.IncomingSignatureParts, true);
        SelbeNo.Microsoft.Tools.ServiceModel.CFClientBase<IVelnoviaWCFLibrary>.ApplyProtection("http://tempuri.org/IVelnoviaWCFLibrary/TransformedQuery", protectRequire.IncomingEncryptionParts, true);
        SelbeNo.Microsoft.Tools.ServiceModel.CFClientBase<IVelnoviaWCFLibrary>.ApplyProtection("http://tempuri.org/IVelnoviaWCFLibrary/Scale", protectRequire.IncomingSignatureParts, true);
        SelbeNo.Microsoft.Tools.ServiceModel.CFClientBase<IVelnoviaWCFLibrary>.ApplyProtection("http://tempuri.org/IVelnoviaWCFLibrary/Scale", protectRequire.IncomingEncryptionParts, true);
        SelbeNo.Microsoft.Tools.ServiceModel.CFClientBase<IVelnoviaWCFLibrary>.ApplyProtection("http://tempuri.org/IVelnoviaWCFLibrary/Weight", protectRequire.IncomingSignatureParts, true);
        SelbeNo.Microsoft.Tools.ServiceModel.CFClientBase<IVelnoviaWCFLibrary>.ApplyProtection("http://tempuri.org/IVelnoviaWCFLibrary/Weight", protectRequire.IncomingEncryptionParts, true);
        SelbeNo.Microsoft.Tools.ServiceModel.CFClientBase<IVelnoviaWCFLibrary>.ApplyProtection("http://tempuri.org/IVelnoviaWCFLibrary/Logon", protectRequire.IncomingSignatureParts, true);
        SelbeNo.Microsoft.Tools.ServiceModel.CFClientBase<IVelnoviaWCFLibrary>.ApplyProtection("http://tempuri.org/IVelnoviaWCFLibrary/Logon", protectRequire.IncomingEncryptionParts, true);
        SelbeNo.Microsoft.Tools.ServiceModel.CFClientBase<IVelnoviaWCFLibrary>.ApplyProtection("http://tempuri.org/IVelnoviaWCFLibrary/Logoff", protectRequire.IncomingSignatureParts, true);
        SelbeNo.Microsoft.Tools.ServiceModel.CFClientBase<IVelnoviaWCFLibrary>.ApplyProtection("http://tempuri.org/IVelnoviaWCFLibrary/Logoff", protectRequire.IncomingEncryptionParts, true);
        SelbeNo.Microsoft.Tools.ServiceModel.CFClientBase<IVelnoviaWCFLibrary>.ApplyProtection("http://tempuri.org/IVelnoviaWCFLibrary/Query", protectRequire.IncomingSignatureParts, true);
        SelbeNo.Microsoft.Tools.ServiceModel.CFClientBase<IVelnoviaWCFLibrary>.ApplyProtection("http://tempuri.org/IVelnoviaWCFLibrary/Query", protectRequire.IncomingEncryptionParts, true);
        SelbeNo.Microsoft.Tools.ServiceModel.CFClientBase<IVelnoviaWCFLibrary>.ApplyProtection("http://tempuri.org/IVelnoviaWCFLibrary/Fetch", protectRequire.IncomingSignatureParts, true);
        SelbeNo.Microsoft.Tools.ServiceModel.CFClientBase<IVelnoviaWCFLibrary>.ApplyProtection("http://tempuri.org/IVelnoviaWCFLibrary/Fetch", protectRequire.IncomingEncryptionParts, true);
        SelbeNo.Microsoft.Tools.ServiceModel.CFClientBase<IVelnoviaWCFLibrary>.ApplyProtection("http://tempuri.org/IVelnoviaWCFLibrary/Post", protectRequire.IncomingSignatureParts, true);
        SelbeNo.Microsoft.Tools.ServiceModel.CFClientBase<IVelnoviaWCFLibrary>.ApplyProtection("http://tempuri.org/IVelnoviaWCFLibrary/Post", protectRequire.IncomingEncryptionParts, true);
        SelbeNo.Microsoft.Tools.ServiceModel.CFClientBase<IVelnoviaWCFLibrary>.ApplyProtection("http://tempuri.org/IVelnoviaWCFLibrary/ExtendedPost", protectRequire.IncomingSignatureParts, true);
        SelbeNo.Microsoft.Tools.ServiceModel.CFClientBase<IVelnoviaWCFLibrary>.ApplyProtection("http://tempuri.org/IVelnoviaWCFLibrary/ExtendedPost", protectRequire.IncomingEncryptionParts, true);
        SelbeNo.Microsoft.Tools.ServiceModel.CFClientBase<IVelnoviaWCFLibrary>.ApplyProtection("http://tempuri.org/IVelnoviaWCFLibrary/Build", protectRequire.IncomingSignatureParts, true);
        SelbeNo.Microsoft.Tools.ServiceModel.CFClientBase<IVelnoviaWCFLibrary>.ApplyProtection("http://tempuri.org/IVelnoviaWCFLibrary/Build", protectRequire.IncomingEncryptionParts, true);
        SelbeNo.Microsoft.Tools.ServiceModel.CFClientBase<IVelnoviaWCFLibrary>.ApplyProtection("http://tempuri.org/IVelnoviaWCFLibrary/Update", protectRequire.IncomingSignatureParts, true);
        SelbeNo.Microsoft.Tools.ServiceModel.CFClientBase<IVelnoviaWCFLibrary>.ApplyProtection("http://tempuri.org/IVelnoviaWCFLibrary/Update", protectRequire.IncomingEncryptionParts, true);
        SelbeNo.Microsoft.Tools.ServiceModel.CFClientBase<IVelnoviaWCFLibrary>.ApplyProtection("http://tempuri.org/IVelnoviaWCFLibrary/Add", protectRequire.IncomingSignatureParts, true);
        SelbeNo.Microsoft.Tools.ServiceModel.CFClientBase<IVelnoviaWCFLibrary>.ApplyProtection("http://tempuri.org/IVelnoviaWCFLibrary/Add", protectRequire.IncomingEncryptionParts, true);
        SelbeNo.Microsoft.Tools.ServiceModel.CFClientBase<IVelnoviaWCFLibrary>.ApplyProtection("http://tempuri.org/IVelnoviaWCFLibrary/JSONData", protectRequire.IncomingSignatureParts, true);
        SelbeNo.Microsoft.Tools.ServiceModel.CFClientBase<IVelnoviaWCFLibrary>.ApplyProtection("http://tempuri.org/IVelnoviaWCFLibrary/JSONData", protectRequire.IncomingEncryptionParts, true);
        if ((binding.MessageVersion.Addressing == System.ServiceModel.Channels.AddressingVersion.None)) {
            SelbeNo.Microsoft.Tools.ServiceModel.CFClientBase<IVelnoviaWCFLibrary>.ApplyProtection("*", protectRequire.OutgoingSignatureParts, true);
            SelbeNo.Microsoft.Tools.ServiceModel.CFClientBase<IVelnoviaWCFLibrary>.ApplyProtection("*", protectRequire.OutgoingEncryptionParts, true);
        }
        else {
            SelbeNo.Microsoft.Tools.ServiceModel.CFClientBase<IVelnoviaWCFLibrary>.ApplyProtection("http://tempuri.org/IVelnoviaWCFLibrary/HelloResponse", protectRequire.OutgoingSignatureParts, true);
            SelbeNo.Microsoft.Tools.ServiceModel.CFClientBase<IVelnoviaWCFLibrary>.ApplyProtection("http://tempuri.org/IVelnoviaWCFLibrary/HelloResponse", protectRequire.OutgoingEncryptionParts, true);
            SelbeNo.Microsoft.Tools.ServiceModel.CFClientBase<IVelnoviaWCFLibrary>.ApplyProtection("http://tempuri.org/IVelnoviaWCFLibrary/VersionResponse", protectRequire.OutgoingSignatureParts, true);
            SelbeNo.Microsoft.Tools.ServiceModel.CFClientBase<IVelnoviaWCFLibrary>.ApplyProtection("http://tempuri.org/IVelnoviaWCFLibrary/VersionResponse", protectRequire.OutgoingEncryptionParts, true);
            SelbeNo.Microsoft.Tools.ServiceModel.CFClientBase<IVelnoviaWCFLibrary>.ApplyProtection("http://tempuri.org/IVelnoviaWCFLibrary/TestConnectionResponse", protectRequire.OutgoingSignatureParts, true);
            SelbeNo.Microsoft.Tools.ServiceModel.CFClientBase<IVelnoviaWCFLibrary>.ApplyProtection("http://tempuri.org/IVelnoviaWCFLibrary/TestConnectionResponse", protectRequire.OutgoingEncryptionParts, true);
            SelbeNo.Microsoft.Tools.ServiceModel.CFClientBase<IVelnoviaWCFLibrary>.ApplyProtection("http://tempuri.org/IVelnoviaWCFLibrary/TestSQLResponse", protectRequire.OutgoingSignatureParts, true);
            SelbeNo.Microsoft.Tools.ServiceModel.CFClientBase<IVelnoviaWCFLibrary>.ApplyProtection("http://tempuri.org/IVelnoviaWCFLibrary/TestSQLResponse", protectRequire.OutgoingEncryptionParts, true);
            SelbeNo.Microsoft.Tools.ServiceModel.CFClientBase<IVelnoviaWCFLibrary>.ApplyProtection("http://tempuri.org/IVelnoviaWCFLibrary/LogDetailsResponse", protectRequire.OutgoingSignatureParts, true);
            SelbeNo.Microsoft.Tools.ServiceModel.CFClientBase<IVelnoviaWCFLibrary>.ApplyProtection("http://tempuri.org/IVelnoviaWCFLibrary/LogDetailsResponse", protectRequire.OutgoingEncryptionParts, true);
            SelbeNo.Microsoft.Tools.ServiceModel.CFClientBase<IVelnoviaWCFLibrary>.ApplyProtection("http://tempuri.org/IVelnoviaWCFLibrary/TransformedQueryResponse", protectRequire.OutgoingSignatureParts, true);
            SelbeNo.Microsoft.Tools.ServiceModel.CFClientBase<IVelnoviaWCFLibrary>.ApplyProtection("http://tempuri.org/IVelnoviaWCFLibrary/TransformedQueryResponse", protectRequire.OutgoingEncryptionParts, true);
            SelbeNo.Microsoft.Tools.ServiceModel.CFClientBase<IVelnoviaWCFLibrary>.ApplyProtection("http://tempuri.org/IVelnoviaWCFLibrary/ScaleResponse", protectRequire.OutgoingSignatureParts, true);
            SelbeNo.Microsoft.Tools.ServiceModel.CFClientBase<IVelnoviaWCFLibrary>.ApplyProtection("http://tempuri.org/IVelnoviaWCFLibrary/ScaleResponse", protectRequire.OutgoingEncryptionParts, true);
            SelbeNo.Microsoft.Tools.ServiceModel.CFClientBase<IVelnoviaWCFLibrary>.ApplyProtection("http://tempuri.org/IVelnoviaWCFLibrary/WeightResponse", protectRequire.OutgoingSignatureParts, true);
            SelbeNo.Microsoft.Tools.ServiceModel.CFClientBase<IVelnoviaWCFLibrary>.ApplyProtection("http://tempuri.org/IVelnoviaWCFLibrary/WeightResponse", protectRequire.OutgoingEncryptionParts, true);
            SelbeNo.Microsoft.Tools.ServiceModel.CFClientBase<IVelnoviaWCFLibrary>.ApplyProtection("http://tempuri.org/IVelnoviaWCFLibrary/LogonResponse", protectRequire.OutgoingSignatureParts, true);
            SelbeNo.Microsoft.Tools.ServiceModel.CFClientBase<IVelnoviaWCFLibrary>.ApplyProtection("http://tempuri.org/IVelnoviaWCFLibrary/LogonResponse", protectRequire.OutgoingEncryptionParts, true);
            SelbeNo.Microsoft.Tools.ServiceModel.CFClientBase<IVelnoviaWCFLibrary>.ApplyProtection("http://tempuri.org/IVelnoviaWCFLibrary/LogoffResponse", protectRequire.OutgoingSignatureParts, true);
            SelbeNo.Microsoft.Tools.ServiceModel.CFClientBase<IVelnoviaWCFLibrary>.ApplyProtection("http://tempuri.org/IVelnoviaWCFLibrary/LogoffResponse", protectRequire.OutgoingEncryptionParts, true);
            SelbeNo.Microsoft.Tools.ServiceModel.CFClientBase<IVelnoviaWCFLibrary>.ApplyProtection("http://tempuri.org/IVelnoviaWCFLibrary/QueryResponse", protectRequire.OutgoingSignatureParts, true);
            SelbeNo.Microsoft.Tools.ServiceModel.CFClientBase<IVelnoviaWCFLibrary>.ApplyProtection("http://tempuri.org/IVelnoviaWCFLibrary/QueryResponse", protectRequire.OutgoingEncryptionParts, true);
            SelbeNo.Microsoft.Tools.ServiceModel.CFClientBase<IVelnoviaWCFLibrary>.ApplyProtection("http://tempuri.org/IVelnoviaWCFLibrary/FetchResponse", protectRequire.OutgoingSignatureParts, true);
            SelbeNo.Microsoft.Tools.ServiceModel.CFClientBase<IVelnoviaWCFLibrary>.ApplyProtection("http://tempuri.org/IVelnoviaWCFLibrary/FetchResponse", protectRequire.OutgoingEncryptionParts, true);
            SelbeNo.Microsoft.Tools.ServiceModel.CFClientBase<IVelnoviaWCFLibrary>.ApplyProtection("http://tempuri.org/IVelnoviaWCFLibrary/PostResponse", protectRequire.OutgoingSignatureParts, true);
            SelbeNo.Microsoft.Tools.ServiceModel.CFClientBase<IVelnoviaWCFLibrary>.ApplyProtection("http://tempuri.org/IVelnoviaWCFLibrary/PostResponse", protectRequire.OutgoingEncryptionParts, true);
            SelbeNo.Microsoft.Tools.ServiceModel.CFClientBase<IVelnoviaWCFLibrary>.ApplyProtection("http://tempuri.org/IVelnoviaWCFLibrary/ExtendedPostResponse", protectRequire.OutgoingSignatureParts, true);
            SelbeNo.Microsoft.Tools.ServiceModel.CFClientBase<IVelnoviaWCFLibrary>.ApplyProtection("http://tempuri.org/IVelnoviaWCFLibrary/ExtendedPostResponse", protectRequire.OutgoingEncryptionParts, true);
            SelbeNo.Microsoft.Tools.ServiceModel.CFClientBase<IVelnoviaWCFLibrary>.ApplyProtection("http://tempuri.org/IVelnoviaWCFLibrary/BuildResponse", protectRequire.OutgoingSignatureParts, true);
            SelbeNo.Microsoft.Tools.ServiceModel.CFClientBase<IVelnoviaWCFLibrary>.ApplyProtection("http://tempuri.org/IVelnoviaWCFLibrary/BuildResponse", protectRequire.OutgoingEncryptionParts, true);
            SelbeNo.Microsoft.Tools.ServiceModel.CFClientBase<IVelnoviaWCFLibrary>.ApplyProtection("http://tempuri.org/IVelnoviaWCFLibrary/UpdateResponse", protectRequire.OutgoingSignatureParts, true);
            SelbeNo.Microsoft.Tools.ServiceModel.CFClientBase<IVelnoviaWCFLibrary>.ApplyProtection("http://tempuri.org/IVelnoviaWCFLibrary/UpdateResponse", protectRequire.OutgoingEncryptionParts, true);
            SelbeNo.Microsoft.Tools.ServiceModel.CFClientBase<IVelnoviaWCFLibrary>.ApplyProtection("http://tempuri.org/IVelnoviaWCFLibrary/AddResponse", protectRequire.OutgoingSignatureParts, true);
            SelbeNo.Microsoft.Tools.ServiceModel.CFClientBase<IVelnoviaWCFLibrary>.ApplyProtection("http://tempuri.org/IVelnoviaWCFLibrary/AddResponse", protectRequire.OutgoingEncryptionParts, true);
            SelbeNo.Microsoft.Tools.ServiceModel.CFClientBase<IVelnoviaWCFLibrary>.ApplyProtection("http://tempuri.org/IVelnoviaWCFLibrary/JSONDataResponse", protectRequire.OutgoingSignatureParts, true);
            SelbeNo.Microsoft.Tools.ServiceModel.CFClientBase<IVelnoviaWCFLibrary>.ApplyProtection("http://tempuri.org/IVelnoviaWCFLibrary/JSONDataResponse", protectRequire.OutgoingEncryptionParts, true);
        }
        this.Parameters.Add(protectRequire);
    }

    public static System.ServiceModel.EndpointAddress EndpointAddress = new System.ServiceModel.EndpointAddress("http://localhost:1991/VelnoviaWCFService/soap");
}
