/*
 * Shows front content in a rounded frame laid over optional back content. The constructor makes a
 * RelativeLayout the page content and puts the Frame in it. BackDropContent and FrontDropContent
 * are plain properties, so setting them does nothing by itself. They are attached in the
 * LayoutChanged handler: the back content goes into the layout below the frame, and the front
 * content goes into the frame.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelmeLia.Controls
{
    [ContentProperty(nameof(FrontDropContent))]
    public class BackdropPage : ContentPage
    {
        private Frame _frame;
        private RelativeLayout _relative;

        public View BackDropContent { get; set; }

        public View FrontDropContent { get; set; }

        public BackdropPage()
        {
            RelativeLayout relative = new RelativeLayout();

            Frame frame = new Frame()
            {
                CornerRadius = 16,
                Padding = 0,
            };

            // The frame is 16 taller than the page, which matches CornerRadius. With y left at 0,
            // the bottom rounded edge falls past the page bottom: a page 800 high gets an 816
            // frame.
            Constraint heightConstraint = Constraint.RelativeToParent(parent =>
            {
                return parent.Height + 16;
            });

            relative.Children.Add(frame,
                                xConstraint: null,
                                yConstraint: null,
                                widthConstraint: Constraint.RelativeToParent((parent) =>
                                {
                                    return parent.Width;
                                }),
                                heightConstraint: heightConstraint);

            this.Content = relative;

            _frame = frame;
            _relative = relative;

            // Content is attached here rather than in the constructor because the properties are
            // normally set after construction.
            LayoutChanged += BackdropPage_LayoutChanged;
        }

        /// <summary>
        /// Runs on every layout change; BackDropContent is added once, behind the front frame.
        /// </summary>
        private void BackdropPage_LayoutChanged(object sender, EventArgs e)
        {
            // The Parent check keeps later layout passes from adding the same view again.
            if(BackDropContent != null && BackDropContent.Parent != _relative)
            {
                // Only the width is tied to the page, and the height is left to the view itself.
                _relative.Children.Add(BackDropContent,
                    xConstraint: null,
                    yConstraint: null,
                    widthConstraint: Constraint.RelativeToParent((parent) =>
                    {
                        return parent.Width;
                    }),
                    heightConstraint: null);
                // It was added after the frame, so it would draw on top until it is lowered.
                _relative.LowerChild(BackDropContent);
            }

            if (FrontDropContent != null)
            {
                // This is reassigned with the same view on every layout change.
                _frame.Content = FrontDropContent;
            }
        }
    }
}
