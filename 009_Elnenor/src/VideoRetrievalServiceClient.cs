[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
public class VideoRetrievalServiceClient : System.ServiceModel.ClientBase<IVideoRetrievalService>, IVideoRetrievalService {
    
    public VideoRetrievalServiceClient() {
    }
    
    public VideoRetrievalServiceClient(string endpointConfigurationName) : 
            base(endpointConfigurationName) {
    }
    
    public VideoRetrievalServiceClient(string endpointConfigurationName, string remoteAddress) : 
            base(endpointConfigurationName, remoteAddress) {
    }
    
    public VideoRetrievalServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
            base(endpointConfigurationName, remoteAddress) {
    }
    
    public VideoRetrievalServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
            base(binding, remoteAddress) {
    }

    public long GetDataSize() {
        return base.Channel.GetDataSize();
    }
    public void LoadIndexFile(long id, string setName, string indexFile) {
        base.Channel.LoadIndexFile(id, setName, indexFile);
    }
    public void RemoveIndexFile(long id) {
        base.Channel.RemoveIndexFile(id);
    }
    public void RemoveAll() {
        base.Channel.RemoveAll();
    }
    public void ChangeSet(long id, string newSetName) {
        base.Channel.ChangeSet(id, newSetName);
    }
}
