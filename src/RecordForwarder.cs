/*
 * COM-visible object whose Record method takes a tab index and four user-agent strings, packs them
 * into a StatusInfo and hands it to the page given at construction.
 */
using System.Runtime.InteropServices;
using App.Views;

[ComVisible(true)]
public sealed class RecordForwarder
{
    private ConsentPage getter_jsclose;


    public RecordForwarder(ConsentPage setter_jssender) => this.getter_jsclose = setter_jssender;


    public void Record(int index_tab, string useragent_full, string useragent_name, string useragent_major, string useragent_version)
    {
        this.getter_jsclose.ShowResult(new StatusInfo(index_tab, useragent_full, useragent_name, useragent_major, useragent_version));
    }
}
