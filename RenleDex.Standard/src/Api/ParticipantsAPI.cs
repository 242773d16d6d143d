/*
 * Fetches participant data and interests from the server and mirrors them into local stores keyed
 * by participant and event. The participant list is synced incrementally: the request time the
 * server returns is saved per event in RequestedTimeUtility and sent back as modifiedSince on the
 * next GetParticipants call, after which the list is read from the store. Both profile syncs
 * rebuild a participant's ParticipantInterest rows from scratch and keep the locally set
 * IsFavorite and Note over the server copy. The remaining methods post a form with the auth token
 * and return the server's ResponseModel.
 */
using RenleDex.Standard.DB;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;
using Microsoft.JSInterop;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;


namespace RenleDex.Standard.Api
{
    public class ParticipantsAPI : BaseAPIClient
    {
        private static ParticipantsAPI Instance = null; 

        /// <summary>
        /// Every call constructs a new client and replaces the static field, so two calls never
        /// return the same object.
        /// </summary>
        public static ParticipantsAPI GetInstance(DBManagerParams mParams)
        {
            Instance = new ParticipantsAPI(mParams);
            return Instance;
        }

        /// <summary>
        /// Fills the inherited BaseAPIClient fields from the parameters and opens the database
        /// client through DatabaseFactory.
        /// </summary>
        private ParticipantsAPI(DBManagerParams mParams)
        {
            runtime = mParams.JSRuntime;
            BaseUrl = mParams.BaseUrl;
            DBClient = new DatabaseFactory(mParams).RenleDexDbClient;
            AppCode = mParams.AppCode;
        }

        public async Task<ResponseModel> UpdateParticipantInfo(string authToken, Participant participantDetails, int eventId, byte[] imageBytes = null, string imageExtension = "")
        {
            ResponseModel responseModel = new ResponseModel();
            try
            {
                // The participant's fields are flattened with ToKeyValue and the auth token is
                // added to the same form; on any exception the result reports Success false with a
                // fixed message.
                Dictionary<string, string> postParams = participantDetails.ToKeyValue();
                postParams.Add("auth", authToken);
                responseModel = await MakeRequest<ResponseModel>($"{BaseUrl}/Participant/UpdateMyParticipantInfo", "POST", postParams);
            }
            catch (Exception ex)
            {
                responseModel.Success = false;
                responseModel.ErrorMessage = "Response required";
                Console.WriteLine($"Ann Error Occured in UpdateParticipantInfo {ex.Message}");
            }
            return responseModel;
        }

        public async Task<Participant> GetMyParticipantInfo(string authToken, int eventId)
        {
            Participant participantDetails = new Participant();
            try
            {
                Dictionary<string, string> postParams = new Dictionary<string, string>();
                postParams.Add("auth", authToken);
                // Unlike GetParticipants, this returns the server's object itself, after the sync
                // has set its EventId and groups string; if the request throws, the caller gets an
                // empty Participant.
                participantDetails = await MakeRequest<Participant>($"{BaseUrl}/Participant/GetMyParticipantInfo", "POST", postParams);
                await SynMyProfileToDB(participantDetails, eventId);
            }
            catch(Exception ex )
            {
                Console.WriteLine($"Ann Error Occured in GetMyParticipantInfo {ex.Message}");
            }
            return participantDetails;
        }

        private async Task SynMyProfileToDB(Participant participantDetails, int eventId)
        {
            // Existing interest rows for this participant are deleted by id before the new titles
            // are added, so repeated syncs do not duplicate them; these rows get no InterestId
            // here, unlike those made in SyncParticipantsToDB.
            participantDetails.EventId = eventId;
            List<ParticipantInterest> participantInterests = await DBClient.GetRecords<ParticipantInterest>(x => x.ParticipantId == participantDetails.Id, ConstantsHelper.ParticipantInterestStoreName);
            if (participantInterests != null && participantInterests.Any())
            {
                DBClient.DeleteRecordsByIds<ParticipantInterest>(participantInterests.Select(x=> x.Id).ToList(), ConstantsHelper.ParticipantInterestStoreName);
            }
            if (participantDetails.Interests?.Any() == true)
            {
                foreach (string title in participantDetails.Interests)
                {
                    ParticipantInterest participantInterest = new ParticipantInterest()
                    {
                        EventId = eventId,
                        ParticipantId = participantDetails.Id,
                        Title = title
                    };
                    DBClient.AddRecord<ParticipantInterest>(participantInterest, ConstantsHelper.ParticipantInterestStoreName);
                }
            }
            if(participantDetails.ParticipantGroups?.Any() == true)
            {
                // Groups are joined with commas for display, so ["A", "B"] becomes "A,B"; with no
                // groups the field keeps the value it already had.
                participantDetails.ParticipantstringGroups = String.Join(",", participantDetails.ParticipantGroups); //for view
            }
            // IsFavorite and Note are set on the device, so they are copied from the stored row
            // before updating; a participant not yet stored is added as received.
            Participant storedParticipant = await DBClient.GetRecordById<Participant>(participantDetails.Id, ConstantsHelper.ParticipantStoreName);
            if (storedParticipant != null)
            {
                participantDetails.IsFavorite = storedParticipant.IsFavorite;
                participantDetails.Note = storedParticipant.Note;
                DBClient.UpdateRecord<Participant>(participantDetails, ConstantsHelper.ParticipantStoreName);
            }
            else
            {
                DBClient.AddRecord<Participant>(participantDetails, ConstantsHelper.ParticipantStoreName);
            }
        }

        public async Task<List<Participant>> GetParticipants(string authToken, int eventId)
        {
            List<Participant> participantslist = new List<Participant>();
            try
            {
                Dictionary<string, string> postParams = new Dictionary<string, string>()
                {
                        { "auth",authToken }
                };
                String requestedParticipantDateTimeString = string.Empty;
                // When an earlier sync stored a request time for this event, it is sent as
                // modifiedSince in the "u" format (yyyy-MM-dd HH:mm:ss followed by Z); on the
                // first sync the parameter is left out.
                RequestedTimeUtility requestedDateTime = await DBClient.GetRecordById<RequestedTimeUtility>(eventId, ConstantsHelper.RequestedTimeUtilityStoreName);
                if (requestedDateTime != null)
                {
                    requestedParticipantDateTimeString = requestedDateTime.ParticipantDateTime.ToString("u");
                    if (!string.IsNullOrWhiteSpace(requestedParticipantDateTimeString))
                    {
                        postParams.Add("modifiedSince", requestedParticipantDateTimeString);
                    }
                }

                // A failure in the request or the sync is logged and skipped, so the read below
                // still returns what the store already held.
                RootParticipantsObject rootParticipantObject = await MakeRequest<RootParticipantsObject>($"{BaseUrl}/Participant/Index", "POST", postParams);
                await SyncParticipantsToDB(rootParticipantObject, eventId);
            }
            catch(Exception ex)
            {
                Console.WriteLine($"Ann Error Occured in GetParticipants {ex.Message}");
            }
            try
            {
                // Only rows for this event with a non-blank FirstName are returned, sorted by
                // first and then last name; a read failure yields null rather than an empty list.
                return (await DBClient.GetRecords<Participant>(x => x.EventId == eventId && !String.IsNullOrWhiteSpace(x.FirstName), ConstantsHelper.ParticipantStoreName)).OrderBy(x => x.FirstName).ThenBy(x => x.LastName).ToList();
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Ann Error Occured in GetParticipants {ex.Message}");
                return null;
            }
        }

        public async Task<ResponseModel> ClearMyParticipantData(string authToken)
        {
            ResponseModel response = new ResponseModel();
            try
            {
                Dictionary<string, string> postParams = new Dictionary<string, string>()
                {
                    {
                        "auth",
                        authToken
                    }
                };
                // On an exception the default ResponseModel created above is returned, with no
                // failure flag or message set; CheckIfParticipantExists below behaves the same
                // way.
                response = await MakeRequest<ResponseModel>($"{BaseUrl}/Participant/ClearMyParticipantData", "POST", postParams);
            }
            catch(Exception ex)
            {
                Console.WriteLine($"Ann Error Occured in ClearMyParticipantData {ex.Message}");
            }
            return response;
        }

        public async Task<ResponseModel> CheckIfParticipantExists(string authToken)
        {
            ResponseModel response = new ResponseModel();
            try
            {
                Dictionary<string, string> postParams = new Dictionary<string, string>()
                {
                    {
                        "auth",
                        authToken
                    }
                };
                response = await MakeRequest<ResponseModel>($"{BaseUrl}/Participant/CheckIfParticipantExistsV2", "POST", postParams);
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Ann Error Occured in CheckIfParticipantExists {ex.Message}");
            }
            return response;
        }

        private async Task SyncParticipantsToDB(RootParticipantsObject rootParticipantObject, int eventId)
        {
            // Ids the server lists as deleted are removed from both the participant and the chat
            // participant stores, using the same id list for each.
            if (rootParticipantObject.DeletedParticipants != null && rootParticipantObject.DeletedParticipants.Any())
            {
                DBClient.DeleteRecordsByIds<Participant>(rootParticipantObject.DeletedParticipants, ConstantsHelper.ParticipantStoreName);
                DBClient.DeleteRecordsByIds<ChatParticipant>(rootParticipantObject.DeletedParticipants, ConstantsHelper.ChatParticipantStoreName);
            }

            if (rootParticipantObject.Participants?.Any() == true)
            {
                // The Interest store is loaded once and used to resolve every title to an
                // InterestId, so ids resolve only if GetInterests has filled it beforehand.
                List<Interest> interests = await DBClient.GetRecords<Interest>(ConstantsHelper.InterestStoreName);
                foreach (Participant participant in rootParticipantObject.Participants)
                {
                    // Old interest rows for the participant are deleted before new ones are added,
                    // so the stored set mirrors the latest server list.
                    List<ParticipantInterest> participantInterests = await DBClient.GetRecords<ParticipantInterest>(x => x.ParticipantId == participant.Id, ConstantsHelper.ParticipantInterestStoreName);
                    DBClient.DeleteRecordsByIds<ParticipantInterest>(participantInterests.Select(x=> x.Id).ToList(), ConstantsHelper.ParticipantInterestStoreName);
                    if (participant.ParticipantGroups?.Any() == true)
                    {
                        participant.ParticipantstringGroups = String.Join(",", participant.ParticipantGroups); //for view
                    }
                    participant.EventId = eventId;
                    if (participant.Interests?.Any() == true)
                    {
                        foreach (string interest in participant.Interests)
                        {
                            ParticipantInterest participantInterest = new ParticipantInterest()
                            {
                                InterestId = interests.FirstOrDefault(x => x.Name.ToLower().Equals(interest.ToLower()))?.Id ?? 0,
                                EventId = eventId,
                                ParticipantId = participant.Id,
                                Title = interest
                            };
                            DBClient.AddRecord<ParticipantInterest>(participantInterest, ConstantsHelper.ParticipantInterestStoreName);
                        }
                    }


                    Participant storedParticipant = await DBClient.GetRecordById<Participant>(participant.Id, ConstantsHelper.ParticipantStoreName);
                    if (storedParticipant != null)
                    {
                        participant.IsFavorite = storedParticipant.IsFavorite;
                        participant.Note = storedParticipant.Note;
                        DBClient.UpdateRecord<Participant>(participant, ConstantsHelper.ParticipantStoreName);
                    }
                    else
                    {
                        DBClient.AddRecord<Participant>(participant, ConstantsHelper.ParticipantStoreName);
                    }

                }
            }
            // The server's RequestTime becomes the next modifiedSince value; it is saved only
            // after all participants above were stored, so if the sync throws first the older time
            // is kept and the next call asks for the same changes again.
            DateTime requestedDT = DateTimeFormatHelper.CorrectRequestedDateTimeFormat(rootParticipantObject.RequestTime.ToString(), runtime);

            RequestedTimeUtility participantRequestedTimeUtility = await DBClient.GetRecordById<RequestedTimeUtility>(eventId, ConstantsHelper.RequestedTimeUtilityStoreName);
            // An existing row with a positive eventid is updated in place; otherwise a new row for
            // this event is inserted.
            if (participantRequestedTimeUtility != null && participantRequestedTimeUtility.eventid > 0)
            {
                participantRequestedTimeUtility.ParticipantDateTime = requestedDT;
                DBClient.UpdateRecord<RequestedTimeUtility>(participantRequestedTimeUtility, ConstantsHelper.RequestedTimeUtilityStoreName);
            }
            else
            {
                RequestedTimeUtility requestedTimeUtilityInstance = RequestedTimeUtility.Instanstiate();
                requestedTimeUtilityInstance.eventid = eventId;
                requestedTimeUtilityInstance.ParticipantDateTime = requestedDT;
                DBClient.InsertOrReplaceRecordWithChildren<RequestedTimeUtility>(requestedTimeUtilityInstance, ConstantsHelper.RequestedTimeUtilityStoreName);
            }

        }

        public async Task<List<Interest>> GetInterests(string authToken, int eventId)
        {
            List<Interest> interests =new List<Interest>();
            try
            {
                Dictionary<string, string> postParams = new Dictionary<string, string>() {
                    { 
                      "auth",
                      authToken
                    }
                };

                // The server sends only interest names; the sync turns them into Interest rows and
                // the result is read back from the store.
                List<string> interestTitles = await MakeRequest<List<string>>($"{BaseUrl}/Participant/ListAllInterests", "POST", postParams);
                await SynInterestsToDB(interestTitles, eventId);
                interests = await DBClient.GetRecords<Interest>(ConstantsHelper.InterestStoreName);
            }
            catch (Exception ex)
            {
                Console.WriteLine($"An Exception occured in GetInterests {ex.Message}");
            }
            return interests;
        }

        private async Task SynInterestsToDB(List<string> interests,int eventId)
        {
            // The whole Interest store is cleared, not only this event's rows, and then refilled;
            // a null or blank name is stored as an empty string.
            DBClient.DeleteRecords<Interest>(ConstantsHelper.InterestStoreName);
            foreach(string interestname in interests)
            {
                Interest interest = new Interest()
                {
                    EventId = eventId,
                    Name = !String.IsNullOrWhiteSpace(interestname) ? interestname : String.Empty
                };
                DBClient.AddRecord<Interest>(interest, ConstantsHelper.InterestStoreName);
            }
        }

        public async Task<ResponseModel> SetParticipantInterests(string authToken, InterestsSetRequestModel segmentsSetModel, int eventId)
        {
            ResponseModel responseModel = new ResponseModel();
            try
            { 
                    // The request model is flattened with ToKeyValue plus the auth token; on an
                    // exception the default ResponseModel is returned.
                    Dictionary<string, string> postParams = segmentsSetModel.ToKeyValue();
                    postParams.Add("auth", authToken);

                    responseModel = await MakeRequest<ResponseModel>($"{BaseUrl}/Participant/SetParticipantInterests", "POST", postParams);

            }
            catch (Exception ex)
            {
                Console.WriteLine($"An Exception occured in SetParticipantInterests {ex.Message}");
            }
            return responseModel;
        }



    }
}
