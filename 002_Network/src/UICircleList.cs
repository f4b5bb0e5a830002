/*
 * Arranges children as an endless horizontal loop inside a UIDraggable parent. Create subscribes
 * UpdateElements to the parent's OnUpdate and turns off its drag restriction, and DoDestroy
 * removes that subscription. On each update, every child's position is wrapped into a band one
 * list-width wide, centred on the list. A large drag offset is first moved into the children and
 * taken off the parent.
 */
using System;
using UnityEngine;

public class UICircleList : UINode
{
    public UICircleList()
    {
    }

    public static UICircleList Create(UINode _Group, string _ID, Rect _Rect)
    {
        UICircleList list = UITools.CreateObject<UICircleList>(_Group, _ID);
        list.Create(_Rect);
        return list;
    }

    protected override void DoDestroy()
    {
        base.DoDestroy();
        if (this.Parent.IsNotNULL() && this.Parent as UIDraggable != null)
        {
            (this.Parent as UIDraggable).OnUpdate -= new UIDraggable.UpdateEventHandler(this.UpdateElements);
        }
    }

    public override void Create(Rect _Rect)
    {
        base.Create(_Rect);
        this.OptimizeStrategy = UIOptimizeStrategy.Parallel;
        if (this.Parent as UIDraggable != null)
        {
            (this.Parent as UIDraggable).OnUpdate += new UIDraggable.UpdateEventHandler(this.UpdateElements);
            (this.Parent as UIDraggable).Restrict = false;
        }
    }

    private void UpdateElements(Boolean _Instant)
    {
        if (this.Parent.IsNotNULL() && this.Parent as UIDraggable != null)
        {
            Vector2 velocity = (this.Parent as UIDraggable).Movable.Offset;
            // Once the parent's movable offset passes 1000 in x, the offset is added to every
            // child and the parent is moved back by the same amount. The visible layout stays the
            // same while the offset is kept small.
            if (Mathf.Abs(velocity.x) > 1000f)
            {
                foreach (UINode child in this.GetChilds())
                {
                    child.Offset = child.Offset + velocity;
                }
                (this.Parent as UIDraggable).UpdateOffsetWithSpringTarget(new Vector2(-velocity.x,-velocity.y), false);
            }
        }
        float width = this.RectInLCS.width;
        foreach (UINode node in this.GetChilds())
        {
            if (node.IsNotNULL())
            {
                // The pivot combines the list's offset with half the child's size, so the wrap
                // below is applied to a point shifted by the child's half size rather than to the
                // raw offset.
                Vector2 pivot = this.Offset - node.RectInLCS.GetSize() * 0.5f;
                Vector2 position = node.Offset + pivot;
                // Wraps into [-width/2, width/2). Example: width 1000 and a position of 600 give
                // Repeat(1100, 1000) - 500 = -400.
                position.x = Mathf.Repeat(position.x + width * 0.5f, width) - width * 0.5f;
                node.Offset = position - pivot;
            }
        }
        if (this.Parent.IsNotNULL())
        {
            // Sets the touch area to match the parent's rectangle, measured as edge differences
            // from the list's own rectangle.
            this.TouchOffset = new RectOffs(this.Parent.RectInLCS.xMin - this.Rect.xMin, this.Parent.RectInLCS.xMax - this.Rect.xMax, this.Parent.RectInLCS.yMin - this.Rect.yMin, this.Parent.RectInLCS.yMax - this.Rect.yMax);
        }
    }

    private const float RESETOFFSET_LIMIT = 1000f;
}
