using System.CodeDom.Compiler;

namespace SkyManager.ws
{
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
	public class agetCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
	{
		
		private object[] results;
		
		public agetCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
				base(exception, cancelled, userState)
		{
			this.results = results;
		}
		
		
		public string ImageUri
		{
			get
			{
				this.RaiseExceptionIfNecessary();
				return ((string)(this.results[0]));
			}
		}
		
		
		public bool IsPaid
		{
			get
			{
				this.RaiseExceptionIfNecessary();
				return ((bool)(this.results[1]));
			}
		}
		
		
		public string Sale
		{
			get
			{
				this.RaiseExceptionIfNecessary();
				return ((string)(this.results[2]));
			}
		}
		
		
		public string PlanId
		{
			get
			{
				this.RaiseExceptionIfNecessary();
				return ((string)(this.results[3]));
			}
		}
		
		
		public string Result
		{
			get
			{
				this.RaiseExceptionIfNecessary();
				return ((string)(this.results[4]));
			}
		}
	}
	
	
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
	public class cilsahCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
	{
		
		private object[] results;
		
		public cilsahCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
				base(exception, cancelled, userState)
		{
			this.results = results;
		}
		
		
		public bool Result
		{
			get
			{
				this.RaiseExceptionIfNecessary();
				return ((bool)(this.results[0]));
			}
		}
	}
}
