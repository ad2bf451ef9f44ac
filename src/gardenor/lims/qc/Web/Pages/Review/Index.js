$(function () {
    $('#testId').append(new Option($('#testId').attr('placeholder'), ''));
    testList.forEach(function (x) { $('#testId').append(new Option(x.Text, x.Value)); });
    $('#instrumentId').prepend(new Option($('#instrumentId').attr('placeholder'), '')).val('');
    $('#date-time-range').attr('placeholder', 'YYYY-MM-DD - YYYY-MM-DD');

    function clearCharts() {
        Highcharts.charts.forEach(function (chart) { if (chart) chart.destroy(); });
        $('#divCharts').empty();
    }

    // One Levey-Jennings chart per configuration and instrument.
    function draw(results) {
        var groups = {};
        clearCharts();
        results.forEach(function (x) {
            var key = x.qcConfigurationId + '-' + x.instrumentId;
            (groups[key] = groups[key] || []).push(x);
        });
        Object.values(groups).forEach(function (rows) {
            var first = rows[0];
            Highcharts.chart($('<div class="mb-4 qc-chart"></div>').appendTo('#divCharts')[0], {
                stockTools: { gui: { enabled: false } },
                title: { text: [first.testName, first.instrumentName, first.levelName, first.lotNumber].join(' - ') },
                xAxis: { type: 'datetime' },
                yAxis: {
                    title: { text: null },
                    softMin: first.mean - 3.5 * first.sd,
                    softMax: first.mean + 3.5 * first.sd,
                    plotLines: [-3, -2, -1, 0, 1, 2, 3].map(function (n) {
                        return {
                            value: first.mean + n * first.sd, width: 1, zIndex: 3, dashStyle: n ? 'Dash' : 'Solid',
                            color: ['black', 'green', 'orange', 'red'][Math.abs(n)],
                            label: { text: n ? (n > 0 ? '+' : '') + n + ' SD' : 'Mean', align: 'right', x: -5 }
                        };
                    })
                },
                legend: { enabled: false },
                tooltip: {
                    pointFormatter: function () { return '<b>' + this.y + '</b><br/>' + this.options.rules; }
                },
                series: [{
                    name: first.levelName,
                    marker: { enabled: true },
                    data: rows.map(function (x) {
                        return {
                            x: moment.utc(x.resultDate).valueOf(), y: x.result,
                            color: x.rejectedRules ? 'red' : x.warningRules ? 'orange' : undefined,
                            rules: [x.rejectedRules, x.warningRules].filter(Boolean).join(', ')
                        };
                    })
                }]
            });
        });
    }

    $('#btnReview').on('click', function () {
        var range = $('#date-time-range').val().split(' - ');
        var from = moment(range[0], 'YYYY-MM-DD'), to = moment(range[1] || range[0], 'YYYY-MM-DD').endOf('day');
        $('#resultFrom').val(from.isValid() ? from.format('YYYY-MM-DDTHH:mm:ss') : '');
        $('#resultTo').val(to.isValid() ? to.format('YYYY-MM-DDTHH:mm:ss') : '');
        $.post('/Review/Index', $.param({
            TimeFrom: $('#resultFrom').val(),
            TimeTo: $('#resultTo').val(),
            InstrumentIds: $('#instrumentId').val(),
            TestId: $('#testId').val(),
            LotNumber: ($('#lotNumber').val() || []).join(','),
            LevelIds: $('#levelIds').val() || []
        }, true), draw);
    });

    $('#btnClear').on('click', function () {
        $('.search-filter, #date-time-range').val('');
        clearCharts();
    });

    $('#btnTroubleshooting').on('click', function () {
        qcOpenModal('/Review/Troubleshooting/Index');
    });
});
