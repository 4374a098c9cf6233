/*
 * Receives time entries and production units through the two posting interfaces. It writes the
 * incoming batch and the result to a TraceHelper and hands the posting itself to a new
 * TimeEntryCapture.
 */
using System.Collections.Generic;
using System.Security;
using Sage.CRE.CloudConnector.Integration.Interfaces;
using Sage.CRE.CloudConnector.Integration.Interfaces.DataContracts;
using Sage.MINOVIO.CloudIntegration.EntityPosting;

namespace Sage.MINOVIO.CloudIntegration
{
	public class EntityPostingService : IEntityPosting, IEntityPosting2
	{
		public PostEntryResponse<TimeEntry> PostTimeEntry(string userName, SecureString password, string connectionInformation, IEnumerable<TimeEntry> timeEntries)
		{
			var trace = new TraceHelper(userName, connectionInformation, "PostTimeEntry");
			trace.Print(timeEntries, "Data sent from SCA:");

			var entryCapture = new TimeEntryCapture();
			// A new TimeEntryCapture is made on every call, so nothing is kept between posts. If
			// it throws, trace.Done is not reached and the exception goes straight to the caller.
			var response = entryCapture.PostTimeEntry(userName, password, connectionInformation, timeEntries);
			trace.Done(response);
			return response;
		}

		public PostEntryResponse<ProductionUnit2> PostProductionUnit2Entry(string userName, SecureString password, string connectionInformation, IEnumerable<ProductionUnit2> productionUnits)
		{
			var trace = new TraceHelper(userName, connectionInformation, "PostProductionUnitEntry");
			trace.Print(productionUnits, "Data sent from SCA:");

			var tec = new TimeEntryCapture();
			var response = tec.PostProductionUnit2Entry(userName, password, connectionInformation, productionUnits);
			trace.Done(response);
			return response;
		}
	}
}
