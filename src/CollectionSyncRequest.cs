/*
 * Bundles the tables, sequence models and revision number of one collection sync request.
 */
using System.Collections.Generic;
using valtara.Business.MyCollection.Model;
using valtara.DataAccess.Database.CollectionDB;

internal sealed class CollectionSyncRequest {
	public List<CollectionDBTable> PrimaryTables;

	public List<CollectionDBTable> SecondaryTables;

	public List<CollectionSequenceModel> Sequences;

	public int Revision;

	public List<CollectionDBTable> ExtraTables;

	public CollectionSyncRequest(List<CollectionDBTable> primaryTables, List<CollectionDBTable> secondaryTables,
		List<CollectionSequenceModel> sequences, int revision, List<CollectionDBTable> extraTables = null) {
		PrimaryTables = primaryTables;
		SecondaryTables = secondaryTables;
		Sequences = sequences;
		Revision = revision;
		// A null extra list becomes an empty one, so ExtraTables can be enumerated without a null
		// check. The other lists are kept as given, by reference, and may be null.
		ExtraTables = extraTables ?? new List<CollectionDBTable>();
	}
}
