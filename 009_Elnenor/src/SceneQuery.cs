using System.CodeDom.Compiler;

[GeneratedCode("System.ServiceModel", "3.0.0.0")]
[System.ServiceModel.ServiceContract(ConfigurationName="ISceneQuery", CallbackContract=typeof(ISceneQueryCallback), SessionMode=System.ServiceModel.SessionMode.Required)]
public interface ISceneQuery {
    
    [System.ServiceModel.OperationContract(Action="http://tempuri.org/ISceneQuery/Match", ReplyAction="http://tempuri.org/ISceneQuery/MatchResponse")]
    void Match(System.Drawing.Bitmap image, int flags, int top, int update, string[] setNames);

    [System.ServiceModel.OperationContract(Action="http://tempuri.org/ISceneQuery/AbortQuery", ReplyAction="http://tempuri.org/ISceneQuery/AbortQueryResponse")]
    void AbortQuery();

    [System.ServiceModel.OperationContract(IsTerminating=true, Action="http://tempuri.org/ISceneQuery/Stop", ReplyAction="http://tempuri.org/ISceneQuery/StopResponse")]
    void Stop();

    [System.ServiceModel.OperationContract(Action="http://tempuri.org/ISceneQuery/Retrieve", ReplyAction="http://tempuri.org/ISceneQuery/RetrieveResponse")]
    Elnenor.MIRService1.Scene[] Retrieve();
}

[GeneratedCode("System.ServiceModel", "3.0.0.0")]
public interface ISceneQueryCallback {
    
    [System.ServiceModel.OperationContract(Action="http://tempuri.org/ISceneQuery/ProgressChanged", ReplyAction="http://tempuri.org/ISceneQuery/ProgressChangedResponse")]
    void ProgressChanged(bool isComplete, int progress);
}
