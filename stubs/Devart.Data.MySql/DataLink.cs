// Stand-in for the MySQL data provider runtime's DataLink, a BindingSource: synchronized links on
// one data source keep one current row, so an editor built later edits the row a list points at.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Devart.Common;

namespace Devart.Data
{
  public partial class DataLink : BindingSource, INamedComponent
  {
    private static readonly List<WeakReference> synchronizedLinks = new List<WeakReference>();
    private bool synchronized;
    private object joinedSource;
    private int pendingIndex = -1;
    private object owner;

    public string Name { get; set; }

    public object Owner
    {
      get { return owner; }
      set
      {
        owner = value;
        GlobalComponentsCache.Register(this);
      }
    }

    public bool Synchronized
    {
      get { return synchronized; }
      set
      {
        synchronized = value;
        Join();
      }
    }

    public override object AddNew()
    {
      var item = base.AddNew();
      Position = IndexOf(item);
      pendingIndex = Position;
      return item;
    }

    protected override void OnDataSourceChanged(EventArgs e)
    {
      base.OnDataSourceChanged(e);
      Join();
    }

    // A reset moves this link to the first row; it then takes the group's row again instead of
    // moving the group, which would end the edit of a pending new row.
    protected override void OnListChanged(ListChangedEventArgs e)
    {
      // The data view reports a committed new row as added a second time, and a grid would show
      // it twice: the second report becomes a change of that row.
      if (e.ListChangedType == ListChangedType.ItemAdded && e.NewIndex == pendingIndex)
      {
        pendingIndex = -1;
        e = new ListChangedEventArgs(ListChangedType.ItemChanged, e.NewIndex);
      }
      else if (e.ListChangedType == ListChangedType.ItemDeleted || e.ListChangedType == ListChangedType.Reset)
        pendingIndex = -1;
      var source = joinedSource;
      if (e.ListChangedType == ListChangedType.Reset)
        joinedSource = null;
      base.OnListChanged(e);
      if (source != null && joinedSource == null)
        Join();
    }

    protected override void OnPositionChanged(EventArgs e)
    {
      base.OnPositionChanged(e);
      if (joinedSource == null || joinedSource != DataSource || !Shown)
        return;
      foreach (var link in Partners())
        if (link.Position != Position)
          link.Position = Position;
    }

    // A link takes the group's position before it joins, so its own reset to the first row
    // while its data source is being set moves no other link.
    private void Join()
    {
      joinedSource = null;
      if (!synchronized || DataSource == null)
        return;
      var partners = Partners();
      if (partners.Count > 0)
        Position = partners[0].Position;
      joinedSource = DataSource;
      lock (synchronizedLinks)
      {
        synchronizedLinks.RemoveAll(reference => !reference.IsAlive || reference.Target == this);
        synchronizedLinks.Add(new WeakReference(this));
      }
    }

    // A closed editor is hidden, not disposed: its links keep their bindings, but follow and
    // lead no other link. Links without a control owner, such as a list's, always take part.
    private bool Shown
    {
      get
      {
        var control = owner as Control;
        return control == null || control.TopLevelControl != null && control.TopLevelControl.Visible;
      }
    }

    private List<DataLink> Partners()
    {
      var partners = new List<DataLink>();
      lock (synchronizedLinks)
        foreach (var reference in synchronizedLinks)
        {
          var link = reference.Target as DataLink;
          if (link != null && link != this && link.joinedSource != null && link.joinedSource == DataSource && link.DataMember == DataMember && link.Shown)
            partners.Add(link);
        }
      return partners;
    }
  }
}
