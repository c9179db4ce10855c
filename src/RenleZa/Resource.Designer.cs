using _Microsoft.Android.Resource.Designer;

namespace RenleZa {
	public class Resource : _Microsoft.Android.Resource.Designer.ResourceConstant
	{
	}
}
