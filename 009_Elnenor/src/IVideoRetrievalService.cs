using System;
using System.CodeDom.Compiler;

[GeneratedCode("System.ServiceModel", "3.0.0.0")]
[System.ServiceModel.ServiceContract(ConfigurationName="IVideoRetrievalService", SessionMode=System.ServiceModel.SessionMode.NotAllowed)]
public interface IVideoRetrievalService {
    
    [System.ServiceModel.OperationContract(Action="http://tempuri.org/IVideoRetrievalService/GetDataSize", ReplyAction="http://tempuri.org/IVideoRetrievalService/GetDataSizeResponse")]
    long GetDataSize();
    
    [System.ServiceModel.OperationContract(Action="http://tempuri.org/IVideoRetrievalService/LoadIndexFile", ReplyAction="http://tempuri.org/IVideoRetrievalService/LoadIndexFileResponse")]
    void LoadIndexFile(long id, string setName, string indexFile);

    [System.ServiceModel.OperationContract(Action="http://tempuri.org/IVideoRetrievalService/RemoveIndexFile", ReplyAction="http://tempuri.org/IVideoRetrievalService/RemoveIndexFileResponse")]
    void RemoveIndexFile(long id);

    [System.ServiceModel.OperationContract(Action="http://tempuri.org/IVideoRetrievalService/RemoveAll", ReplyAction="http://tempuri.org/IVideoRetrievalService/RemoveAllResponse")]
    void RemoveAll();

    [System.ServiceModel.OperationContract(Action="http://tempuri.org/IVideoRetrievalService/ChangeSet", ReplyAction="http://tempuri.org/IVideoRetrievalService/ChangeSetResponse")]
    void ChangeSet(long id, string newSetName);
}
