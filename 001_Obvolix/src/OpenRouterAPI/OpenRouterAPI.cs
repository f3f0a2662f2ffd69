/*
 * Wraps a chat-completions endpoint in a stateful client. OpenRouterService keeps one running
 * message list. Each SendUserMessageAsync call appends the user turn, posts the whole list as
 * JSON, and appends the first returned choice as the assistant turn. The lowercase DTO property
 * names are written and read as-is by the default case-sensitive System.Text.Json settings, so
 * they must equal the wire field names. Failures are not thrown to the caller; they come back as
 * the reply string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using System.Text.Json;


namespace Obvolix.OpenRouterAPI
{
    public class ChatChoice
    {
        public ChatMessage message { get; set; }
    }

    public class ChatResponse
    {
        public List<ChatChoice> choices { get; set; }
    }

    public class ChatMessage
    {
        public string role { get; set; }    // "user" | "assistant" | "system"
        public string content { get; set; }
    }

    public class ChatRequest
    {
        public string model { get; set; }
        public List<ChatMessage> messages { get; set; }
    }

    public class ContentPart
    {
        public string type { get; set; }     // "text" or "image_url"
        public string text { get; set; }
        public ImageUrl image_url { get; set; }
    }

    public class ImageUrl
    {
        public string url { get; set; }
    }

    public class OpenRouterService
    {
        private readonly HttpClient _httpClient;
        private readonly string _apiKey = "YOUR_OPENROUTER_API_KEY";  // Replace with your actual key
        private readonly string _model = "microsoft/mai-ds-r1:free";

        /// <summary>
        /// History shared across calls; it grows by one or two messages per call until
        /// ClearConversation empties it.
        /// </summary>
        private readonly List<ChatMessage> _conversation = new();
        /// <summary>
        /// This text is copied into the history only when the history is empty. A value set with
        /// SetSystemPrompt mid-conversation therefore only takes effect after the next
        /// ClearConversation.
        /// </summary>
        private string _systemPrompt = "أنت مساعد ذكي في التعليم في الجزائر";

        public OpenRouterService()
        {
            _httpClient = new HttpClient();
            _httpClient.DefaultRequestHeaders.Authorization =
                new AuthenticationHeaderValue("Bearer", _apiKey);

            _httpClient.DefaultRequestHeaders.Add("HTTP-Referer", "https://yourapp.com");
            _httpClient.DefaultRequestHeaders.Add("X-Title", "YourMauiApp");
        }

        public void SetSystemPrompt(string prompt)
        {
            _systemPrompt = prompt;
        }

        public void ClearConversation()
        {
            _conversation.Clear();
            // System prompt will be re-added automatically when SendUserMessageAsync is next called
        }

        public async Task<string> SendUserMessageAsync(string userInput)
        {
            // Add system message only if this is the first turn OR the conversation was cleared
            if (_conversation.Count == 0)
            {
                _conversation.Add(new ChatMessage { role = "system", content = _systemPrompt });
            }

            // Add user message
            _conversation.Add(new ChatMessage { role = "user", content = userInput });

            // Build request with FULL conversation history
            var req = new ChatRequest
            {
                model = this._model,
                messages = new List<ChatMessage>(_conversation)
            };

            var json = JsonSerializer.Serialize(req);
            var content = new StringContent(json, Encoding.UTF8, "application/json");

            try
            {
                var resp = await _httpClient.PostAsync("https://openrouter.ai/api/v1/chat/completions", content);

                // On a non-success status the error body is returned as text and no assistant turn
                // is stored. The user message stays in history, so the next call sends two user
                // turns in a row.
                if (!resp.IsSuccessStatusCode)
                {
                    var err = await resp.Content.ReadAsStringAsync();
                    return $"API Error: {resp.StatusCode}\n{err}";
                }

                var jsonString = await resp.Content.ReadAsStringAsync();
                var parsed = JsonSerializer.Deserialize<ChatResponse>(jsonString);
                // Only the first choice is read. A missing or empty choices list yields the fixed
                // text "No reply.", which is then stored in history as an assistant turn.
                var reply = parsed?.choices?.FirstOrDefault()?.message?.content ?? "No reply.";

                // Store AI response in conversation history
                _conversation.Add(new ChatMessage { role = "assistant", content = reply });

                return reply;
            }
            catch (Exception ex)
            {
                // Network and JSON errors also become reply text, and as with HTTP errors the user
                // turn is left in history without an answer.
                return $"Exception: {ex.Message}";
            }
        }
    }
}
