// RepTable: the base of everything that can be measured and drawn (text, check boxes, images,
// tables), and the two simple containers RowElement (children side by side) and ColumnElement
// (children one under the other). Units are those of the Graphics; the reports use inches.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace RepTable
{
    public abstract class BaseElement
    {
        /// <summary>
        /// Adds a child element. Only containers hold children.
        /// </summary>
        public virtual void Add(BaseElement element)
        {
            throw new InvalidOperationException(GetType().Name + " holds no child elements");
        }

        /// <summary>
        /// The size the element needs when it may use at most size.Width.
        /// </summary>
        public abstract SizeF HintSize(Graphics g, SizeF size);

        /// <summary>
        /// Draws the element inside rect and returns in bounds the rectangle it used.
        /// </summary>
        public abstract void Print(Graphics g, RectangleF rect, ref RectangleF bounds);

        internal virtual Color BackColor
        {
            get { return Color.Empty; }
        }
    }

    /// <summary>
    /// Children side by side, each in an equal share of the width.
    /// </summary>
    public class RowElement : BaseElement
    {
        private readonly List<BaseElement> items_ = new List<BaseElement>();

        public override void Add(BaseElement element)
        {
            items_.Add(element);
        }

        public override SizeF HintSize(Graphics g, SizeF size)
        {
            if (items_.Count == 0) return SizeF.Empty;
            float share = size.Width / items_.Count;
            float w = 0, h = 0;
            foreach (BaseElement e in items_)
            {
                SizeF s = e.HintSize(g, new SizeF(share, size.Height));
                w += Math.Min(s.Width, share);
                h = Math.Max(h, s.Height);
            }
            return new SizeF(w, h);
        }

        public override void Print(Graphics g, RectangleF rect, ref RectangleF bounds)
        {
            bounds = new RectangleF(rect.Location, SizeF.Empty);
            if (items_.Count == 0) return;
            float share = rect.Width / items_.Count;
            float h = 0;
            for (int i = 0; i < items_.Count; i++)
            {
                RectangleF r = new RectangleF();
                items_[i].Print(g, new RectangleF(rect.X + i * share, rect.Y, share, rect.Height), ref r);
                h = Math.Max(h, r.Height);
            }
            bounds = new RectangleF(rect.X, rect.Y, rect.Width, h);
        }
    }

    /// <summary>
    /// Children one under the other, each as wide as the column.
    /// </summary>
    public class ColumnElement : BaseElement
    {
        private readonly List<BaseElement> items_ = new List<BaseElement>();

        public override void Add(BaseElement element)
        {
            items_.Add(element);
        }

        public void Add(string text)
        {
            Add(text, "");
        }

        public void Add(string text, string style)
        {
            items_.Add(new Text(text, style));
        }

        public override SizeF HintSize(Graphics g, SizeF size)
        {
            float w = 0, h = 0;
            foreach (BaseElement e in items_)
            {
                SizeF s = e.HintSize(g, size);
                w = Math.Max(w, s.Width);
                h += s.Height;
            }
            return new SizeF(w, h);
        }

        public override void Print(Graphics g, RectangleF rect, ref RectangleF bounds)
        {
            float y = rect.Y;
            float w = 0;
            foreach (BaseElement e in items_)
            {
                float h = e.HintSize(g, new SizeF(rect.Width, Measure.Big)).Height;
                RectangleF r = new RectangleF();
                e.Print(g, new RectangleF(rect.X, y, rect.Width, h), ref r);
                w = Math.Max(w, r.Width);
                y += h;
            }
            bounds = new RectangleF(rect.X, rect.Y, w, y - rect.Y);
        }
    }
}
