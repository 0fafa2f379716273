/*
 * Node kinds: a plain node, a file or a network.
 */
namespace StudioMobile.ViewModels
{
	public enum NodeTypes
	{
		Node,
		File,
		Network
	}
}
