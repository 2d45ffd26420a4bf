/*
 * Validates one input through a fluent chain: a static entry point (NotEmpty, IsNotNull or
 * IsEqualsTo) creates the instance and stores the input as a string, then instance methods run
 * further checks on that string. Each check appends at most one message to a shared list and
 * returns the same instance so calls can be chained. Most checks wrap a one-rule FluentValidation
 * InlineValidator and keep only its first failure. IsEmailAvailable is asynchronous, so the chain
 * must await it before continuing, and Result() ends the chain by reporting validity and the
 * collected messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using UnityEngine;
using MelvoRio.CantWaitToLearn.User.Services;
using Zenject;
using FluentValidation;
using FluentValidation.Results;


public class InputValidator
{
    private string _input;
    /// <summary>
    /// Holds failures in call order; checks only ever append, so once a message is added the chain
    /// stays invalid.
    /// </summary>
    private List<string> _errorMessages;

    /// <summary>
    /// Private, so instances come only from the static factory methods.
    /// </summary>
    private InputValidator(string input)
    {
        _input = input;
        _errorMessages = new List<string>();
    }


    public static InputValidator NotEmpty(string input, string errorMessage = "Input cannot be empty.")
    {
        var validator = new InlineValidator<string>();
        validator.RuleFor(x => x).NotEmpty().WithMessage(errorMessage);

        // A null input is validated as an empty string, so it fails here, while the stored _input
        // stays null.
        FluentValidation.Results.ValidationResult result = validator.Validate(input ?? string.Empty);



        InputValidator inputValidator = new InputValidator(input);
        if (!result.IsValid)
        {
            // Each validator has a single rule, so taking the first error keeps at most one
            // message per check.
            inputValidator._errorMessages.Add(result.Errors[0].ErrorMessage);
        }

        return inputValidator;
    }

    public InputValidator IsEmail(string errorMessage = "Invalid email address.")
    {
        // Using RuleBuilder for the email validation rule
        var validator = new InlineValidator<string>();
        validator.RuleFor(x => x).Matches(@"^[^\s@]+@[^\s@]+\.[^\s@]{2,}$").WithMessage(errorMessage);

        FluentValidation.Results.ValidationResult result = validator.Validate(_input ?? string.Empty);

        if (!result.IsValid)
        {
            _errorMessages.Add(result.Errors[0].ErrorMessage);
        }
        return this;
    }

    public async UniTask<InputValidator> IsEmailAvailable(IUserManagementService userManagementService, string errorMessage = "Ця електронна адреса вже зареєстрована")
    {
        // Skips the service call when any earlier check has failed, so an empty or malformed
        // address never reaches it.
        if (_errorMessages.Any())
        {
            return this;
        }
        if(! await userManagementService.IsEmailValid(_input))
        {
            _errorMessages.Add(errorMessage);
        }
        

        return this;
    }

    public InputValidator IsNumber(string errorMessage = "Input must be a number.")
    {

        var validator = new InlineValidator<string>();
        // Any string double.TryParse accepts, such as "12.5" or "-3", passes; an empty or null
        // input fails.
        validator.RuleFor(x => x).Must(x => double.TryParse(x, out _)).WithMessage(errorMessage);

        FluentValidation.Results.ValidationResult result = validator.Validate(_input ?? string.Empty);

        if (!result.IsValid)
        {
            _errorMessages.Add(result.Errors[0].ErrorMessage);
        }
        return this;
    }


    public InputValidator IsNotMoreThan(int maxValue, string errorMessage = null)
    {
        double value;
        // Compares only if no recorded message contains the default IsNumber text and the input
        // parses; otherwise the fixed non-numeric message is added, so "abc" checked by IsNumber
        // then IsNotMoreThan yields two messages.
        if (!_errorMessages.Exists(error => error.Contains("Input must be a number.")) && double.TryParse(_input, out value))
        {
            errorMessage = errorMessage ?? $"Input must be no more than {maxValue}.";

            var validator = new InlineValidator<double>();
            // The bound is inclusive: with maxValue 10, "10" passes and "10.5" fails.
            validator.RuleFor(x => x).LessThanOrEqualTo(maxValue).WithMessage(errorMessage);

            FluentValidation.Results.ValidationResult result = validator.Validate(value);

            if (!result.IsValid)
            {
                _errorMessages.Add(result.Errors[0].ErrorMessage);
            }
        }
        else
        {
            _errorMessages.Add("Cannot perform range check on a non-numeric input.");
        }
        return this;
    }

    public InputValidator IsNotLessThan(int minValue, string errorMessage = null)
    {
        double value;
        // Uses the same gate as IsNotMoreThan, adding the fixed non-numeric message when the
        // comparison cannot run.
        if (!_errorMessages.Exists(error => error.Contains("Input must be a number.")) && double.TryParse(_input, out value))
        {
            errorMessage = errorMessage ?? $"Input must be no less than {minValue}.";
          
            var validator = new InlineValidator<double>();
            // Inclusive bound: with minValue 0, "0" passes and "-0.1" fails.
            validator.RuleFor(x => x).GreaterThanOrEqualTo(minValue).WithMessage(errorMessage);

            FluentValidation.Results.ValidationResult result = validator.Validate(value);

            if (!result.IsValid)
            {
                _errorMessages.Add(result.Errors[0].ErrorMessage);
            }
        }
        else
        {
            _errorMessages.Add("Cannot perform range check on a non-numeric input.");
        }
        return this;
    }

    public InputValidator IsWithinLength(int minLength, int maxLength, string errorMessage = null)
    {

        var validator = new InlineValidator<string>();
        errorMessage = errorMessage ?? $"Input length must be between {minLength} and {maxLength} characters.";

        // Both bounds are inclusive and a null input counts as length 0; with (3, 5), "ab" fails
        // and "abcde" passes.
        validator.RuleFor(x => x).Length(minLength, maxLength).WithMessage(errorMessage);

        FluentValidation.Results.ValidationResult result = validator.Validate(_input ?? string.Empty);

        if (!result.IsValid)
        {
            _errorMessages.Add(result.Errors[0].ErrorMessage);
        }

        return this;
    }


    public InputValidator IsDate(string format = "MM/dd/yyyy", string errorMessage = null)
    {        
        var validator = new InlineValidator<string>();
        errorMessage = errorMessage ?? $"Input must be a valid date in the format {format}.";
        // The text must match the format exactly under the current culture, with
        // DateTimeStyles.None, so leading or trailing spaces make it fail.
        validator.RuleFor(x => x).Must(x => DateTime.TryParseExact(x, format, null, System.Globalization.DateTimeStyles.None, out _)).WithMessage(errorMessage);

        FluentValidation.Results.ValidationResult result = validator.Validate(_input ?? string.Empty);

        if (!result.IsValid)
        {
            _errorMessages.Add(result.Errors[0].ErrorMessage);
        }
        return this;
    }    


    public static InputValidator IsNotNull<T>(T input, string errorMessage = "Input cannot be null.")
    {
        var validator = new InlineValidator<T>();
        validator.RuleFor(x => x).NotNull().WithMessage(errorMessage);

        // A null input becomes a failure directly, without the validator being called.
        FluentValidation.Results.ValidationResult result = input == null
            ? new FluentValidation.Results.ValidationResult(new[] { new ValidationFailure(string.Empty, errorMessage) })
            : validator.Validate(input);

        // A null input is stored as a null string, which the later string checks treat as empty.
        InputValidator inputValidator = new InputValidator(input?.ToString());
        if (!result.IsValid)
        {
            inputValidator._errorMessages.Add(result.Errors[0].ErrorMessage);
        }

        return inputValidator;
    }


    public static InputValidator IsEqualsTo<T>(T input, T value, string errorMessage)
    {
        var validator = new InlineValidator<T>();
        // The message has no default, so callers always supply the text shown on a mismatch.
        validator.RuleFor(x => x).Equal(value).WithMessage(errorMessage);

        FluentValidation.Results.ValidationResult result = validator.Validate(input);

        // The input is kept as its ToString text, so later string checks see 42 as "42".
        InputValidator inputValidator = new InputValidator(input?.ToString());
        if (!result.IsValid)
        {
            inputValidator._errorMessages.Add(result.Errors[0].ErrorMessage);
        }

        return inputValidator;
    }


    /// <summary>
    /// ErrorMessages is the validator's own list, not a copy, so checks chained after Result() also
    /// change the returned list.
    /// </summary>
    public ValidationResult Result()
    {
        // Construct and return a ValidationResult based on the accumulated error messages
        return new ValidationResult
        {
            IsValid = _errorMessages.Count == 0,
            ErrorMessages = _errorMessages
        };
    }

    /// <summary>
    /// This nested type is separate from FluentValidation.Results.ValidationResult, which is why
    /// that one is always written with its full namespace here.
    /// </summary>
    public class ValidationResult
    {
        public bool IsValid { get; set; }
        public List<string> ErrorMessages { get; set; }
    }
}
