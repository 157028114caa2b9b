/*
 * Shows AutoGRAPH groups and their cars as a tree with checkboxes, and lets the user poll the
 * ticked cars with a timeout and stop the poll. Update runs the model's InitializeAsync and then
 * UpdateAsync. The model then raises PropertyChanged with "ItemsChange", or OnEnd after a poll,
 * and each of these rebuilds the tree through ShowItems. Ticks on nodes are written back to each
 * Car's Check, and a ticked group passes its state down to its cars through the model. Poll hands
 * the model a fresh CancellationTokenSource each time, and Stop cancels whichever source the model
 * holds.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using AGDataRequester.Domain;

namespace AGDataRequester.App
{
    /// <summary>
    /// Главное окно: дерево групп и машин, таймаут опроса, кнопки и журнал.
    /// </summary>
    public class MainForm : Form
    {
        private readonly CarListPresentationModel _model = new CarListPresentationModel();
        private readonly TreeView _tree = new TreeView { CheckBoxes = true, Dock = DockStyle.Fill };
        private readonly NumericUpDown _timeout = new NumericUpDown { Maximum = 3600, Value = 5, Width = 60 };
        /// <summary>
        /// Poll stays disabled until ShowItems has built the tree once, so nothing can be polled
        /// before the list is loaded.
        /// </summary>
        private readonly Button _poll = new Button { Text = "Опросить", AutoSize = true, Enabled = false };
        private readonly ListBox _log = new ListBox { Dock = DockStyle.Bottom, Height = 160 };

        public MainForm()
        {
            Text = "AGDataRequester";
            Width = 640;
            Height = 560;
            var update = new Button { Text = "Обновить", AutoSize = true };
            var stop = new Button { Text = "Стоп", AutoSize = true };
            var panel = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
            panel.Controls.AddRange(new Control[] { update, new Label { Text = "Таймаут, с:", AutoSize = true, Padding = new Padding(0, 6, 0, 0) }, _timeout, _poll, stop });
            // Docking is laid out from the end of the collection back to the start. The top panel
            // and the bottom log therefore take their space first, and the tree fills what is
            // left.
            Controls.AddRange(new Control[] { _tree, _log, panel });

            update.Click += UpdateClick;
            _poll.Click += PollClick;
            stop.Click += (s, e) => _model.Cancellation.Cancel();
            _tree.AfterCheck += TreeAfterCheck;
            // Add returns the new entry's index, and selecting that index scrolls the log to the
            // newest message.
            _model.EventLog += (s, e) => _log.SelectedIndex = _log.Items.Add(e.Message);
            _model.OnEnd += (s, e) => ShowItems();
            _model.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == "ItemsChange")
                    ShowItems();
            };
        }

        private async void UpdateClick(object sender, EventArgs e)
        {
            // The connection is initialized before the list is read, the same order the tests use.
            await _model.InitializeAsync();
            await _model.UpdateAsync();
        }

        private async void PollClick(object sender, EventArgs e)
        {
            // The decimal value is truncated to int. With Maximum at 3600 and the default Minimum
            // of 0, it always fits.
            _model.Timeout = (int)_timeout.Value;
            // A cancelled source stays cancelled, so each poll needs a new one. Otherwise a poll
            // started after Stop would end at once.
            _model.Cancellation = new CancellationTokenSource();
            _model.Start = true;
            await _model.ReciveSelectedCarAsync();
            _model.Start = false;
        }

        private void TreeAfterCheck(object sender, TreeViewEventArgs e)
        {
            // Node state is copied to the Car first, even for checks set by code, so Car.Check
            // always matches the tree.
            var item = (Car)e.Node.Tag;
            item.Check = e.Node.Checked;
            // Unknown marks a check set by code, from ShowItems or the child loop below. Returning
            // here keeps those changes from re-entering the group logic for every child.
            if (e.Action == TreeViewAction.Unknown)
                return;
            _model.SelectedItem = item;
            if (_model.SelectedItemIsGroup())
            {
                // The model ticks the group's cars. Each child node then copies its Car's Check,
                // and that fires AfterCheck again with Unknown.
                _model.CheckAllGroup(item, e.Node.Checked);
                foreach (TreeNode node in e.Node.Nodes)
                    node.Checked = ((Car)node.Tag).Check;
            }
        }

        /// <summary>
        /// Строит дерево: группы, под каждой её машины с временем последних данных.
        /// </summary>
        private void ShowItems()
        {
            // BeginUpdate holds repaints while the nodes are rebuilt. Clearing means every check
            // state comes fresh from Car.Check.
            _tree.BeginUpdate();
            _tree.Nodes.Clear();
            foreach (var group in _model.GetAllGroup())
            {
                var node = new TreeNode(group.Name) { Tag = group, Checked = group.Check };
                // A car is listed under the group whose CarId equals its ParentId.
                foreach (var car in _model.Items.Where(c => c.ParentId == group.CarId))
                    node.Nodes.Add(new TreeNode($"{car.Name}   {car.LastData}") { Tag = car, Checked = car.Check });
                _tree.Nodes.Add(node);
            }
            _tree.ExpandAll();
            _tree.EndUpdate();
            _poll.Enabled = true;
            // ItemCount counts groups as well as cars, for example 5 for two groups with three
            // cars.
            Text = $"AGDataRequester - объектов: {_model.ItemCount}";
        }
    }
}
