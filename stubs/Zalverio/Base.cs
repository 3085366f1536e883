// Stand-in for Zalverio.Web: the base of a web request that a subclass fills in.
namespace Zalverio.Web
{
	public abstract class Base
	{
		public abstract void Response(object data);
		public abstract void Connect(object param = null);
		public abstract void InputData();
	}
}
