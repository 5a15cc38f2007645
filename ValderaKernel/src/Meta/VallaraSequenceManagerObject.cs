/*
 * Manager object that owns the collection of sequences, finds them by name, creates them inside a
 * committed transaction, and tracks which ones have changed. The changed list shares the cache's
 * memory sync root, and every access takes a lock on it. PopModifiedSequences hands the list over
 * and empties it. PushModifiedSequences puts entries back. CommitModifiedSequences writes each one
 * through a SQL connection and clears its dirty mark. The nested Factory builds the manager and
 * the sequence factory, and declares the Sequences collection keyed by the sequence primary key.
 */
using System;
using Valdera.Kernel.Core;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Meta.AppFabric;
using Valdera.Kernel.Sql;

namespace Valdera.Kernel.Meta
{
	[Serializable]
	public sealed class VallaraSequenceManagerObject : VallaraManagerObject
	{
		private VallaraArrayList _modifiedSequences;

		private VallaraSequenceManagerObject(	Factory factory, VallaraMainManager mainMng) : base(factory, mainMng)
		{
			// The cast requires the main manager to be a PrinoraBaseMainManager. The list is tied
			// to the same sync root the lockers below use.
			PrinoraBaseMainManager root = (PrinoraBaseMainManager)mainMng;

			_modifiedSequences = new VallaraArrayList(root.Cache.MemorySyncRoot);
		}

		private Factory _getFactory()
		{
			return (Factory)GetFactory();
		}

		public VallaraCollection GetAllSequences()
		{
			return CollectionPropertyValue(_getFactory().ColSequencesProperty);
		}

		public VallaraSequenceObject GetSequenceByName(string name)
		{
			// The name is quoted into the filter text. Name is the sequence primary key, so at
			// most one match is expected.
			return (VallaraSequenceObject)GetAllSequences().SuchThat("Name = " + VallaraString.Quote(name)).FirstElement;
		}

		public VallaraSequenceObject CreateSequence(VallaraSequenceObject.SequenceContext context, long initialValue)
		{
			VallaraSequenceObject result;
			// The new sequence is committed within this scope. If the errors are not accepted,
			// their exception is thrown from inside the scope and no sequence is returned.
			using (VallaraTransactionScope transScope = new VallaraTransactionScope(MainManager, true))
			{
				result = SequenceFactory.CreateObject(BizlogContext.Cache, context, initialValue);

				VallaraErrorContainer errors = new VallaraErrorContainer();
				transScope.Commit(errors, false);

				if (! errors.IsAccepted(false))
					throw errors.ToException();
			}
			return result;
		}

		public VallaraSequenceObject CreateSequence(string name, long initialValue)
		{
			return CreateSequence(new VallaraSequenceObject.SequenceContext(name), initialValue);
		}

		public VallaraSequenceObject CreateSequence(string name, long initialValue, string prefix, string suffix, string pad, long minValue, long maxValue, bool isNum)
		{
			return CreateSequence(new VallaraSequenceObject.SequenceContext(name, prefix, suffix, pad, minValue, maxValue, isNum), initialValue);
		}

		public VallaraSequenceObject.Factory SequenceFactory
		{
			get
			{
				return _getFactory().SequenceFactory;
			}
		}

		internal void AddModifiedSequence(VallaraSequenceObject sequence)
		{
			using (new PrinoraLocker(BizlogContext.Cache.MemorySyncRoot, BizlogContext.Cache.ShouldSetDistributedLock))
			{
				// A sequence already listed is not added twice, and its context is marked dirty
				// only on the first add.
				if (! _modifiedSequences.Contains(sequence))
				{
					_modifiedSequences.Add(sequence);
					sequence.BizlogContext.MarkDirty();
				}
			}
		}

		internal VallaraArrayList PopModifiedSequences()
		{
			// Returns a copy and clears the shared list, so the caller owns the returned entries.
			// Unlike the add and commit paths, the distributed-lock flag here is false.
			using (new PrinoraLocker(BizlogContext.Cache.MemorySyncRoot, false))
			{
				VallaraArrayList result = new VallaraArrayList(_modifiedSequences);
				_modifiedSequences.Clear();
				return result;
			}
		}

		internal void PushModifiedSequences(VallaraArrayList modifiedSequences)
		{
			using (new PrinoraLocker(BizlogContext.Cache.MemorySyncRoot, false))
			{
				// Unlike AddModifiedSequence, this neither checks for duplicates nor marks
				// contexts dirty. A sequence re-added since the pop can therefore appear twice.
				foreach(VallaraSequenceObject seq in modifiedSequences)
					_modifiedSequences.Add(seq);
			}
		}

		internal void CommitModifiedSequences(VallaraSqlConnection cnx, VallaraArrayList modifiedSequences)
		{
			using (new PrinoraLocker(BizlogContext.Cache.MemorySyncRoot, BizlogContext.Cache.ShouldSetDistributedLock))
			{
				// Sequences are updated in list order. If an Update throws, earlier ones are
				// already reset and the rest stay dirty.
				for(int i = 0; i < modifiedSequences.Count; i++)
				{
					VallaraSequenceObject seq = (VallaraSequenceObject)modifiedSequences[i];
					cnx.Update(seq);
					seq.BizlogContext.ResetDirty();
				}
			}
		}

		#region SequenceFactory

		[Serializable]
		public class Factory : VallaraManagerObject.Factory
		{
			public readonly VallaraProperty ColSequencesProperty;
			internal readonly VallaraSequenceObject.Factory SequenceFactory;

			public Factory(VallaraBaseWorld world) : base(world, typeof(VallaraSequenceManagerObject), "SequenceManager")
			{
				// The sequence factory receives this manager factory and takes its world from it.
				SequenceFactory = new VallaraSequenceObject.Factory(this);

				// The path names the sequence class "VallaraSequence" and its "IdxPrimaryKey"
				// index, both declared in VallaraSequenceObject.Factory.
				ColSequencesProperty = new VallaraProperty(this, "Sequences", VallaraCollection.DefaultDomain, "VallaraSequence.IdxPrimaryKey(*)");
			}

			public override VallaraBaseObject NewInstance(VallaraMainManager mainMng)
			{
				return new VallaraSequenceManagerObject(this, mainMng);
			}


		}


		#endregion SequenceFactory
	}
}
