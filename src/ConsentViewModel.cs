using System;
using System.Collections.Generic;
using System.Windows.Data;
using FluentResults;
using valtara.Business.Consent.Model;

internal sealed class ConsentViewModel : NotifyingModel, IConsentView
{
	private IStateActions stateActions;

	private ConsentModel consentModel;

	private CompositeCollection combinedModel;

	public ConsentModel ConsentModel
	{
		get
		{
			return consentModel;
		}
		set
		{
			if (consentModel != value)
			{
				consentModel = value;
				BuildCombinedModel();
				RaisePropertyChanged(CallerCheck.GetString(1061103757));
			}
		}
	}

	public CompositeCollection CombinedModel
	{
		get
		{
			return combinedModel;
		}
		set
		{
			if (combinedModel != value)
			{
				combinedModel = value;
				RaisePropertyChanged(CallerCheck.GetString(1061103802));
			}
		}
	}

	private IConsentQuery consentQuery = ServiceRegistry.GetClipboardService();

	public ConsentViewModel(IStateActions actions)
	{
		stateActions = actions;
	}

	public ConsentViewModel(ConsentModel model, IStateActions actions)
	{
		ConsentModel = model;
		stateActions = actions;
	}

	private void BuildCombinedModel()
	{
		CompositeCollection compositeCollection = new CompositeCollection();
		compositeCollection.Add(new CollectionContainer
		{
			Collection = ConsentModel.ConsentList
		});
		compositeCollection.Add(new CollectionContainer
		{
			Collection = ConsentModel.AgreementList
		});
		CombinedModel = compositeCollection;
	}

	public async void ApplyConsent(int consentId)
	{
		Result<ConsentModel> result = await consentQuery.GetConsentModel(consentId);
		if (result.IsSuccess)
		{
			ConsentModel = result.Value;
			stateActions.Reset();
		}
		else
		{
			stateActions.Start();
		}
	}

	public async void ApplyConsent()
	{
		List<ConsentRecord> records = new List<ConsentRecord>();
		foreach (ConsentData data in ConsentModel.ConsentList)
		{
			records.Add(new ConsentRecord(data));
		}
		Result<object> result = await consentQuery.SubmitConsents(records);
		if (result.IsSuccess)
		{
			stateActions.Stop();
		}
		else
		{
			stateActions.Pause();
		}
	}
}
