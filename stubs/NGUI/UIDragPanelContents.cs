// Stand-in for NGUI 2.x (Tasharen) UIDragPanelContents, which the game adds by name to list items. In NGUI
// it passes pointer drags on the item to its UIDraggablePanel; the stand-in does not drag, so it holds nothing.
using UnityEngine;

public class UIDragPanelContents : MonoBehaviour
{
}
