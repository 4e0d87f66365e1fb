[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
public class SceneQueryClient : System.ServiceModel.DuplexClientBase<ISceneQuery>, ISceneQuery {
    
    public SceneQueryClient(System.ServiceModel.InstanceContext callbackInstance) : 
            base(callbackInstance) {
    }
    
    public SceneQueryClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName) : 
            base(callbackInstance, endpointConfigurationName) {
    }
    
    public SceneQueryClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName, string remoteAddress) : 
            base(callbackInstance, endpointConfigurationName, remoteAddress) {
    }
    
    public SceneQueryClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
            base(callbackInstance, endpointConfigurationName, remoteAddress) {
    }
    
    public SceneQueryClient(System.ServiceModel.InstanceContext callbackInstance, System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
            base(callbackInstance, binding, remoteAddress) {
    }
    
    public void Match(System.Drawing.Bitmap image, int flags, int top, int update, string[] setNames) {
        base.Channel.Match(image, flags, top, update, setNames);
    }
    
    public void AbortQuery() {
        base.Channel.AbortQuery();
    }
    
    public void Stop() {
        base.Channel.Stop();
    }
    
    public Elnenor.MIRService1.Scene[] Retrieve() {
        return base.Channel.Retrieve();
    }
}
