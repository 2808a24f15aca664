using System;
using System.Windows;
using System.Windows.Controls;

namespace App.Views
{
    public sealed class CircularLayoutControl : UserControl, System.Windows.Markup.IComponentConnector
    {
        private int pointCount = 8;
        private int controlWidth;
        private int controlHeight;

        private WindowPosition pointTop;
        private WindowPosition pointTopRight;
        private WindowPosition pointRight;
        private WindowPosition pointBottomRight;
        private WindowPosition pointBottom;
        private WindowPosition pointBottomLeft;
        private WindowPosition pointLeft;
        private WindowPosition pointTopLeft;

        public CircularLayoutControl()
        {
            this.InitializeComponent();
            this.DataContext = this;
        }

        public int PointCount
        {
            get
            {
                return pointCount;
            }
            set
            {
                pointCount = value;
            }
        }

        public int GetWidth()
        {
            return controlWidth;
        }

        public void SetWidth(int value)
        {
            controlWidth = value;
        }

        public int GetHeight()
        {
            return controlHeight;
        }

        public void SetHeight(int value)
        {
            controlHeight = value;
        }

        public WindowPosition PointTop
        {
            get
            {
                return pointTop;
            }
            private set
            {
                pointTop = value;
            }
        }

        public WindowPosition PointTopRight
        {
            get
            {
                return pointTopRight;
            }
            private set
            {
                pointTopRight = value;
            }
        }

        public WindowPosition PointRight
        {
            get
            {
                return pointRight;
            }
            private set
            {
                pointRight = value;
            }
        }

        public WindowPosition PointBottomRight
        {
            get
            {
                return pointBottomRight;
            }
            private set
            {
                pointBottomRight = value;
            }
        }

        public WindowPosition PointBottom
        {
            get
            {
                return pointBottom;
            }
            private set
            {
                pointBottom = value;
            }
        }

        public WindowPosition PointBottomLeft
        {
            get
            {
                return pointBottomLeft;
            }
            private set
            {
                pointBottomLeft = value;
            }
        }

        public WindowPosition PointLeft
        {
            get
            {
                return pointLeft;
            }
            private set
            {
                pointLeft = value;
            }
        }

        public WindowPosition PointTopLeft
        {
            get
            {
                return pointTopLeft;
            }
            private set
            {
                pointTopLeft = value;
            }
        }

        private void UpdatePoints()
        {
            float width = this.GetWidth() / 2f;
            float height = this.GetHeight() / 2f;

            float radius = (float)Math.Min(this.GetWidth(), this.GetHeight()) / 2f;
            double degree = 44.8;
            float cos = (float)Math.Cos(degree * Math.PI / 180);
            float sin = (float)Math.Sin(degree * Math.PI / 180);

            this.PointTop = this.CreatePosition(width, height - radius);
            this.PointTopRight = CreatePosition(width + radius * cos, height - radius * sin);
            this.PointRight = CreatePosition(width + radius, height);
            this.PointBottomRight = CreatePosition(width + radius * cos, height + radius * sin);
            this.PointBottom = CreatePosition(width, height + radius);
            this.PointBottomLeft = CreatePosition(width - radius * cos, height + radius * sin);
            this.PointLeft = CreatePosition(width - radius, height);
            this.PointTopLeft = CreatePosition(width - radius * cos, height - radius * sin);
        }

        private WindowPosition CreatePosition(float width, float height)
        {
            return new WindowPosition() { Left = width, Top = height };
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            if (e.Property.Name == CallerCheck.GetText(1061149200))
            {
                this.SetWidth(Convert.ToInt32(e.NewValue));
            }

            if (e.Property.Name == CallerCheck.GetText(1061149187))
            {
                this.SetHeight(Convert.ToInt32(e.NewValue));
            }

            if (this.GetWidth() > 0 && this.GetHeight() > 0)
            {
                this.UpdatePoints();
            }

            base.OnPropertyChanged(e);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if ((_contentLoaded))
            {
                return;
            }
            _contentLoaded = (true);
            System.Uri resourceLocator = new System.Uri(CallerCheck.GetText(1061149239), System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocator);
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            this._contentLoaded = true;
        }

        private bool _contentLoaded;
    }
}
