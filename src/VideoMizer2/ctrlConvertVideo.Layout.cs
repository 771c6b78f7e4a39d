/*
 * Starts introTimer the first time the control becomes visible, and collapses stackCut while the
 * player button row is at most 280 units wide.
 */
namespace VideoMizer2 {
    public partial class ctrlConvertVideo : System.Windows.Controls.UserControl {
        private void UserControl_IsVisibleChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e) {
            if (this.Visibility == System.Windows.Visibility.Visible) {
                if (bIntroDone) {
                    return;
                }
                introTimer.Start();
                // After this, each later show returns early above, so hiding and showing again
                // won't restart the timer.
                bIntroDone = true;
            }
        }

        private void stackPlayerButtons_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e) {
            if (stackPlayerButtons.ActualWidth <= 280d) {
                stackCut.Visibility = System.Windows.Visibility.Collapsed;
                return;
            }
            stackCut.Visibility = System.Windows.Visibility.Visible;
        }
    }
}
